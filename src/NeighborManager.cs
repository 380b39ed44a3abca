/*
 * Collects the dot transforms under the first child, in hierarchy order, and holds the neighbor
 * boxes set in the Inspector.
 */
using System.Collections.Generic;
using UnityEngine;

public class NeighborManager : MonoBehaviour
{
    public List<Transform> allDot = new List<Transform>();

    public List<GameObject> Neighbor;
    public Transform[] dotKey;

    void Start()
    {
        for (int i = 0; i < transform.GetChild(0).childCount; i++)
        {
            allDot.Add(transform.GetChild(0).GetChild(i));
        }
    }
}

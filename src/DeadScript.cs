/*
 * Drives a ragdoll body: a hit launches it, and its legs are held within -90 to 90 degrees each
 * frame. 2.5 seconds after the hit, every child body freezes as a static trigger.
 */
using UnityEngine;
using System.Collections;
public class DeadScript : MonoBehaviour
{
    public Rigidbody2D rBody;
    public Rigidbody2D[] Legs;
    void Update()
    {
        for(int i = 0; i < Legs.Length; i++)
        {
            if(Legs[i].rotation > 90f)
            {
                Legs[i].rotation = 90f;
            }
            if (Legs[i].rotation < -90f)
            {
                Legs[i].rotation = -90f;
            }
        }
    }
    public void Damage(float dir)
    {
        // dir is the horizontal push, while the upward push is always 3000.
        rBody.AddForce(new Vector2(dir, 3000));
        StartCoroutine(DeathCorountine());
    }
    IEnumerator DeathCorountine()
    {
        yield return new WaitForSeconds(2.5f);
        for (int i = 0; i < transform.childCount; i++)
        {
            // Every direct child needs both a Collider2D and a Rigidbody2D.
            transform.GetChild(i).GetComponent<Collider2D>().isTrigger = true;
            transform.GetChild(i).GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
        }
    }
}

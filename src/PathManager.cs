/*
 * Finds and draws a route across boxes that each hold an ordered set of dots. CreateTarget snaps
 * the start to the box and dot nearest the player, then snaps the end to the box and dot nearest
 * the mouse. FindPath runs several greedy box-to-box walks and keeps the one with the fewest
 * boxes. BuildPath expands that chain into dots in _dotKeys, and BuildCurrentPath clones the dots
 * and draws a line through them. AllClear resets this shared state before each new route.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PathManager : MonoBehaviour
{
    public List<Transform> CurBox = new List<Transform>();
    /// <summary>
    /// Boxes the start and end can snap to; LINQ Min throws on an empty list, so this must hold at
    /// least one box.
    /// </summary>
    public List<GameObject> ContainerBox; 
    public LineRenderer Line;
    public Transform BoxStart, Player, DorCurrentPath;
    public GameObject Target;
    [HideInInspector]
    public List<Transform> _dotCurrentKeys = new List<Transform>();
    private MapManager mManager;

    /// <summary>
    /// Boxes visited by any walk in the current search; it is shared across walks, so each later
    /// walk avoids the routes of earlier ones.
    /// </summary>
    private List<Transform> closeDot = new List<Transform>();

    private List<List<Transform>> _allPath = new List<List<Transform>>();
    /// <summary>
    /// Route dots in travel order, from the start dot through each box's dots; the end dot is added
    /// last.
    /// </summary>
    private List<GameObject> _dotKeys = new List<GameObject>();
    private Transform curStartDot,startDot,endDot,BoxEnd;
    private Camera mainCam;
    

    /// <summary>
    /// Returns the neighbor nearest to BoxEnd that is not in closeDot, or null if every neighbor is
    /// closed. Each pass takes the current minimum; a closed neighbor's distance is overwritten
    /// with 100 so the next pass finds the next nearest. Example: distances [3, 1, 5] with neighbor
    /// 1 closed: pass one sets index 1 to 100, pass two returns neighbor 0.
    /// </summary>
    private Transform MinDistanceRang(NeighborManager nManager)
    {
        List<float> minRang = new List<float>();

        for (int i = 0; i < nManager.Neighbor.Count; i++)
        {
            minRang.Add(Vector2.Distance(nManager.Neighbor[i].transform.position, BoxEnd.position));
        }

        for (int i = 0; i < nManager.Neighbor.Count; i++)
        {
            var findMinDist = minRang.IndexOf(minRang.Min());
            
            if (isClosed(nManager.Neighbor[findMinDist].transform))
            {
                minRang[findMinDist] = 100;
            }
            if (isClosed(nManager.Neighbor[findMinDist].transform) == false)
            {
                return nManager.Neighbor[findMinDist].transform;
            }
        }
        return null;
    }

    /// <summary>
    /// Find returns null when nothing matches, and Unity's object-to-bool conversion turns a found
    /// Transform into true.
    /// </summary>
    private bool isClosed(Transform cheked)
    {
        for (int i = 0; i < closeDot.Count; i++)
        {
            if (closeDot.Find(curr => curr == cheked))
            {
                return true;
            }
        }

        return false;
    }

    void Start()
    {

        mainCam = Camera.main;
        mManager = FindObjectOfType<MapManager>();



    }

    /// <summary>
    /// Runs one walk per neighbor of the start box. Each walk starts at curStartDot and steps to
    /// the nearest unvisited neighbor until it reaches BoxEnd or gets stuck. The shared closeDot
    /// makes the walks differ.
    /// </summary>
    private void FindPath()
    {

        for (int i = 0; i < BoxStart.GetComponent<NeighborManager>().Neighbor.Count; i++)
        {
            Transform minDist = curStartDot;
            closeDot.Add(minDist);

            _allPath.Add(new List<Transform>());
            _allPath[_allPath.Count - 1].Add(minDist);

            // Compared by position, so a walk stops on any box placed where BoxEnd is.
            while (minDist.position != BoxEnd.position)
            {

                minDist = MinDistanceRang(minDist.GetComponent<NeighborManager>());
                if (minDist == null)
                {
                    // Dead end: the walk is dropped, so only walks that reached BoxEnd are
                    // compared.
                    _allPath.Remove(_allPath[_allPath.Count - 1]);
                    break;
                }
                // BoxEnd is never closed, so later walks can still finish there.
                if (minDist.position != BoxEnd.position)
                {
                    closeDot.Add(minDist);
                }

                _allPath[_allPath.Count - 1].Add(minDist);
            }

            if (minDist != null)
            {
                if (minDist.position == BoxEnd.position)
                {
                    curStartDot = BoxStart;
                }
            }

            if (i == BoxStart.GetComponent<NeighborManager>().Neighbor.Count - 1)
            {
                List<int> minPath = new List<int>();
                for (int j = 0; j < _allPath.Count; j++)
                {
                    minPath.Add(_allPath[j].Count);
                }
                
                if(_allPath.Count > 0)
                {

                    // The first shortest walk wins; for box counts [4, 3, 3], index 1 is chosen.
                    var pathPos = minPath.Count > 0 ? minPath.IndexOf(minPath.Min()) : 0;
                    CurBox = _allPath[pathPos];
                    BuildPath(_allPath[pathPos]);
                }

            }
        }
    }

    /// <summary>
    /// In each box it adds dots from the entry dot up to, but not including, the exit dot. The
    /// entry or exit dot is the dot nearest the other box's position, found by keyDotNext.
    /// </summary>
    private void BuildPath(List<Transform> _path)
    {
        for (int i = 0; i < _path.Count; i++)
        {
            if (_path.Count == 1)
            {
                AddDotsBetween(_path[i].GetChild(0), startDot, endDot);
            }
            else
            {
                if (i == 0)
                {
                    AddDotsBetween(_path[i].GetChild(0), startDot, keyDotNext(_path[i], _path[i + 1]));
                }
                else
                {
                    var prevBox = _path[i - 1];
                    // Adds the previous box's exit dot, which the previous AddDotsBetween call
                    // stopped short of, then this box's entry dot.
                    _dotKeys.Add(keyDotNext(prevBox, _path[i]).gameObject);
                    _dotKeys.Add(keyDotNext(_path[i], prevBox).gameObject);

                    if (i < _path.Count - 1)
                    {
                        AddDotsBetween(_path[i].GetChild(0), _dotKeys[_dotKeys.Count - 1].transform, keyDotNext(_path[i], _path[i + 1]));
                    }
                    else
                    {
                        // Stops before endDot, which TargetPlayer adds after FindPath returns.
                        AddDotsBetween(_path[i].GetChild(0), _dotKeys[_dotKeys.Count - 1].transform, endDot);
                    }
                }
            }

            if (i == _path.Count - 1)
            {
                print("Path complite | " + _path[i].name);
            }
        }
    }

    /// <summary>
    /// The start dot is added after AllClear, so it survives the reset as the first route dot.
    /// </summary>
    private void CreatePlayerPos()
    {

        List<float> minRangPlayer = new List<float>();
        for (int i = 0; i < ContainerBox.Count; i++)
        {
            minRangPlayer.Add(Vector2.Distance(Player.position, ContainerBox[i].transform.position));
        }

        var box = ContainerBox[minRangPlayer.IndexOf(minRangPlayer.Min())];
        BoxStart = box.transform;
        curStartDot = BoxStart;

        List<float> minRangDot = new List<float>();
        for (int i = 0; i < box.transform.GetChild(0).childCount; i++)
        {

            minRangDot.Add(Vector2.Distance(Player.position, box.transform.GetChild(0).GetChild(i).position));
        }

        var dot = box.transform.GetChild(0).GetChild(minRangDot.IndexOf(minRangDot.Min())).gameObject;

        startDot = dot.transform;
        AllClear();
        Target.SetActive(false);
        Line.gameObject.SetActive(false);


        _dotKeys.Add(dot);
    }
    private void TargetPlayer()
    {
        Vector3 newPos = new Vector3(mainCam.ScreenToWorldPoint(Input.mousePosition).x, mainCam.ScreenToWorldPoint(Input.mousePosition).y, 0);
 
        List<float> minRangPlayer = new List<float>();
        for (int i = 0; i < ContainerBox.Count; i++)
        {
            minRangPlayer.Add(Vector2.Distance(newPos, ContainerBox[i].transform.position));
        }

        var box = ContainerBox[minRangPlayer.IndexOf(minRangPlayer.Min())];

        BoxEnd = box.transform;

        List<float> minRangDot = new List<float>();
        for (int i = 0; i < box.transform.GetChild(0).childCount; i++)
        {
            minRangDot.Add(Vector2.Distance(newPos, box.transform.GetChild(0).GetChild(i).position));
        }

        var dot = box.transform.GetChild(0).GetChild(minRangDot.IndexOf(minRangDot.Min())).gameObject;

        endDot = dot.transform;


        // BoxEnd and endDot must be set before this call, since every walk and the last box's
        // expansion read them.
        FindPath();


        _dotKeys.Add(dot);
        


        if (!Target.activeSelf)
        {
            Target.SetActive(true);
        }

        Target.transform.position = new Vector3(dot.transform.position.x, dot.transform.position.y, Player.transform.position.z);
        BuildCurrentPath();
    }


    /// <summary>
    /// Counts up or down through the box's allDot order from start, leaving end out. Example: index
    /// 2 to 5 adds 2, 3, 4; index 5 to 2 adds 5, 4, 3; equal indices add nothing.
    /// </summary>
    private void AddDotsBetween(Transform box, Transform start, Transform end)
    {
        List<Transform> allDots = new List<Transform>();
        for (int i = 0; i < box.parent.GetComponent<NeighborManager>().allDot.Count; i++)
        {
            allDots.Add(box.parent.GetComponent<NeighborManager>().allDot[i]);
        }
        var pos1 = allDots.IndexOf(start);
        var pos2 = allDots.IndexOf(end);

        for (int i = pos1; i < pos2 ? i < pos2 : i > pos2; i += pos1 < pos2 ? 1 : -1)
        {
            _dotKeys.Add(allDots[i].gameObject);
        }
    }

    private Transform keyDotNext(Transform oldBox, Transform newBox)
    {
        List<float> minRang = new List<float>();
        for (int i = 0; i < oldBox.transform.GetChild(0).childCount; i++)
        {
            minRang.Add(Vector2.Distance(oldBox.transform.GetChild(0).GetChild(i).position, newBox.position));
        }

        var dot = oldBox.transform.GetChild(0).GetChild(minRang.IndexOf(minRang.Min()));

        return dot;
    }

    /// <summary>
    /// Clones the route dots under DorCurrentPath in reverse order, so index 0 is the end dot, then
    /// sets the line points to their local positions.
    /// </summary>
    public void BuildCurrentPath()
    {
        Line.gameObject.SetActive(true);
        for (int i = _dotKeys.Count - 1; i > -1; i--)
        {
            var c_dot = Instantiate(_dotKeys[i], DorCurrentPath);
            c_dot.transform.position = _dotKeys[i].transform.position;
            _dotCurrentKeys.Add(c_dot.transform);
        }

            Line.positionCount = _dotCurrentKeys.Count;

        for(int i = Line.positionCount-1; i > -1; i--)
        {
            Line.SetPosition(i, _dotCurrentKeys[i].transform.localPosition);           
        }

    }

    public void CreateTarget()
    {
        if (mManager.isOpenedMap)
        {
            CreatePlayerPos();
            TargetPlayer();
            mManager.ImageTarget.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so childCount stays fixed while the index loop
    /// visits every child.
    /// </summary>
    public void AllClear()
    {
        for(int i = 0; i < DorCurrentPath.childCount; i++)
        {
            Destroy(DorCurrentPath.GetChild(i).gameObject);
        }
        closeDot.Clear();
        _allPath.Clear();
        _dotKeys.Clear();
        _dotCurrentKeys.Clear();
        CurBox.Clear();
    }

}

/*
 * Drives an in-game map. Each frame it turns the player's distance from the first camera border
 * into an index along the current level's row of dots, eases a map marker toward that dot, slides
 * a compass marker to match and keeps a trail of visited dots drawn by a LineRenderer. Dot spacing
 * is generalDist, set in Start and again in RePosMap, divided by the dot count. OpenMap and
 * CloseMap swap the map between a full-screen view and a masked, scaled-down minimap behind a
 * gray-panel fade; closing restores the offset that RePosMap chose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Firebase.Analytics;

public class MapManager : MonoBehaviour
{
    public Transform Map;
    public Transform playerPoint;
    public Transform Player;
    public Animator GrayPanel;
    /// <summary>
    /// Index 0 is applied to the trail line when the map opens, index 1 when it returns to the
    /// minimap.
    /// </summary>
    public Material[] materialFromLine;
    public LineRenderer Line;
    public Transform ImagePlayer, ImageTarget;
    public Sprite SpriteDeadPlayer;
    public Mask MaskComponent;
    [Space(10)]
    public Transform Compas;

    /// <summary>
    /// Set only at the end of the opening coroutine, so it stays false during the 0.25 s fade.
    /// </summary>
    public bool isOpenedMap;

    GameManager gManager;
    CameraManager cManager;
    PathManager pManager;

    /// <summary>
    /// currentPosMap holds the minimap offset picked by RePosMap and restored when the map closes.
    /// </summary>
    Vector2 currentDotPos, currentPosMap;

    /// <summary>
    /// World distance between the two camera borders; divided by the dot count it gives the spacing
    /// between dots.
    /// </summary>
    float generalDist;
    /// <summary>
    /// Dot index last written to the trail; -1 means unset, so Start copies its first index here
    /// and no trail point is added until the index changes.
    /// </summary>
    int curnumDot = -1;
    int numberDot = -1;

    void Start()
    {
        cManager = FindObjectOfType<CameraManager>();
        pManager = FindObjectOfType<PathManager>();
        gManager = FindObjectOfType<GameManager>();

        // With borders 100 units apart and 20 dots the spacing is 5, so a player 37 units from the
        // first border gives 7.4, rounded to dot 7.
        generalDist = Vector2.Distance(cManager.borders[0].transform.position, cManager.borders[1].transform.position);
        float distBeetween = generalDist / pManager.ContainerBox.Find(x => x.name ==
                                                gManager.currentNameLevel).transform.GetChild(0).childCount;
        float dist = Vector2.Distance(Player.position, cManager.borders[0].position);
        numberDot = Mathf.RoundToInt(dist / distBeetween);
        // The clamp keeps the index valid when the player is beyond either border.
        numberDot = Mathf.Clamp(numberDot, 0, pManager.ContainerBox.Find(x => x.name == gManager.currentNameLevel).transform.GetChild(0).childCount - 1);
        currentDotPos = pManager.ContainerBox.Find(x => x.name == gManager.currentNameLevel).transform.GetChild(0).GetChild(numberDot).position;
        // The marker snaps to its dot at start instead of easing in from wherever it was placed.
        playerPoint.position = currentDotPos;

        if (curnumDot == -1) { curnumDot = numberDot; }
    }

    void Update()
    {
        // Runs every frame while dead; clearing isOpenedMap right after starting the coroutine
        // stops it from being started again next frame.
        if (gManager.isPlayerDead)
        {
            ImagePlayer.GetComponent<Image>().sprite = SpriteDeadPlayer;
            ImagePlayer.GetComponent<Image>().color = Color.red;
            ImagePlayer.rotation = Quaternion.identity;

            if(isOpenedMap)
            {
                StartCoroutine(CloseMapCorountine());
                isOpenedMap = false;
            }
        }else
        {
            PathPlayerManager();
            ImagePlayer.position = playerPoint.position;
            ImagePlayer.rotation = playerPoint.rotation;

            ImageTarget.position = pManager.Target.transform.position;
            // The target icon is visible only while the target object is active.
            ImageTarget.GetComponent<Image>().enabled = pManager.Target.activeSelf;
        }
    }

    void PathPlayerManager()
    {
        // The "house" level has no dot path, so the marker, compass and trail are left as they are
        // there.
        if(gManager.currentNameLevel == "house") { return; }

        float distBeetween = generalDist / pManager.ContainerBox.Find(x => x.name ==
                                                gManager.currentNameLevel).transform.GetChild(0).childCount;
        float dist = Vector2.Distance(Player.position, cManager.borders[0].position);
        int dotLength = pManager.ContainerBox.Find(x => x.name == gManager.currentNameLevel).transform.GetChild(0).childCount;

        numberDot = Mathf.RoundToInt(dist / distBeetween);

        // Same clamp as in Start, keeping the GetChild calls below in range.
        if(numberDot < 0) { numberDot = 0; }
        else if(numberDot > dotLength-1) { numberDot = dotLength-1; }

        currentDotPos = pManager.ContainerBox.Find(x => x.name == gManager.currentNameLevel).transform.GetChild(0).GetChild(numberDot).position;
        // Spreads indices across the compass from its left edge: width 400 with 20 dots puts dot 5
        // at 400/20*5 - 200 = -100, and the last dot one step short of the right edge.
        Vector2 compasPos = new Vector2(Compas.GetComponent<RectTransform>().rect.width / dotLength * numberDot - Compas.GetComponent<RectTransform>().rect.width*0.5f, Compas.GetChild(0).localPosition.y);

        // The step scales with the remaining gap, so the marker closes about deltaTime of the gap
        // each frame and slows as it nears the dot.
        playerPoint.position = Vector2.MoveTowards(playerPoint.position, currentDotPos, Time.deltaTime * Vector2.Distance(playerPoint.position, currentDotPos));
        Compas.GetChild(0).localPosition = compasPos;

        // The direction runs from the target dot back to the marker; the rotation then eases
        // toward that angle plus 90 degrees rather than snapping.
        Vector2 direction = playerPoint.position - (Vector3)currentDotPos;
        direction.Normalize();
        float rot_z = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        playerPoint.rotation = Quaternion.Lerp(playerPoint.rotation, Quaternion.Euler(0f, 0f, rot_z + 90), Time.deltaTime * 5);

        // Only a trail that already holds at least one key is extended here; an empty list is left
        // alone.
        if (pManager._dotCurrentKeys.Count > 0)
        {
            if (curnumDot != numberDot)
            {
                // A Transform used as a bool is Unity's implicit check, true when some key sits
                // exactly at the new dot's position.
                bool isFind = pManager._dotCurrentKeys.Find(x => x.position == pManager.ContainerBox.Find(a => a.name ==
                                                                   gManager.currentNameLevel).transform.GetChild(0).GetChild(numberDot).position);
                if (isFind)
                {
                    // Stepping onto a dot already in the trail cuts it back: that key and every
                    // later one are destroyed, and the line loses one position per key, so both
                    // shrink together.
                    GameObject deleted = pManager._dotCurrentKeys.Find(x => x.position == pManager.ContainerBox.Find(a => a.name ==
                                                                   gManager.currentNameLevel).transform.GetChild(0).GetChild(numberDot).position).gameObject;
                    int firstIndex = pManager._dotCurrentKeys.IndexOf(deleted.transform);
                    // Walking from the end means each removal leaves the indices still to visit
                    // unchanged.
                    for (int j = pManager._dotCurrentKeys.Count - 1; j >= firstIndex; j--)
                    {
                        Transform temp = pManager._dotCurrentKeys[j];
                        pManager._dotCurrentKeys.Remove(temp);
                        Destroy(temp.gameObject);
                        Line.positionCount--;
                    }
                }
                else
                {
                    // A new dot gets a copy under DorCurrentPath at the dot's world position, and
                    // its local position becomes the line's new last vertex.
                    Line.positionCount++;
                    GameObject point = Instantiate(pManager.ContainerBox.Find(a => a.name ==
                                                                   gManager.currentNameLevel).transform.GetChild(0)
                                                                   .GetChild(numberDot).gameObject, pManager.DorCurrentPath);
                    point.transform.position = pManager.ContainerBox.Find(a => a.name == gManager.currentNameLevel).transform.GetChild(0)
                                                                   .GetChild(numberDot).position;
                    pManager._dotCurrentKeys.Add(point.transform);
                    Line.SetPosition(Line.positionCount - 1, point.transform.localPosition);
                }

                // Recording the index makes the trail change once per index change, not every
                // frame.
                curnumDot = numberDot;
            }

            // While keys remain this runs every frame, clearing the path when CurBox is empty or
            // its last entry names the current level.
            if(pManager.CurBox.Count > 0)
            {
                if (gManager.currentNameLevel == pManager.CurBox[pManager.CurBox.Count - 1].name) { ClearDotPath(); }
            }else { ClearDotPath(); }
        }
    }

    /// <summary>
    /// Hides the line and target icon, then leaves clearing the path data to PathManager.AllClear.
    /// </summary>
    public void ClearDotPath()
    {
        Line.gameObject.SetActive(false);
        ImageTarget.gameObject.SetActive(false);
        pManager.AllClear();
    }

    /// <summary>
    /// The letter picks x (A 256, B 85, C -85, D -256) and the digit picks y (1 -256, 2 -85, 3 85,
    /// 4 256); an unknown name leaves Map in place but still records its position below.
    /// </summary>
    public void RePosMap(string name)
    {
        if(gManager.currentNameLevel == "house") { return; }
        switch (name)
        {
            case "A1":
                Map.localPosition = new Vector3(256, -256, Map.localPosition.z);
                break;
            case "A2":
                Map.localPosition = new Vector3(256, -85, Map.localPosition.z);
                break;
            case "A3":
                Map.localPosition = new Vector3(256, 85, Map.localPosition.z);
                break;
            case "A4":
                Map.localPosition = new Vector3(256, 256, Map.localPosition.z);
                break;
            case "B1":
                Map.localPosition = new Vector3(85, -256, Map.localPosition.z);
                break;
            case "B2":
                Map.localPosition = new Vector3(85, -85, Map.localPosition.z);
                break;
            case "B3":
                Map.localPosition = new Vector3(85, 85, Map.localPosition.z);
                break;
            case "B4":
                Map.localPosition = new Vector3(85, 256, Map.localPosition.z);
                break;
            case "C1":
                Map.localPosition = new Vector3(-85, -256, Map.localPosition.z);
                break;
            case "C2":
                Map.localPosition = new Vector3(-85, -85, Map.localPosition.z);
                break;
            case "C3":
                Map.localPosition = new Vector3(-85, 85, Map.localPosition.z);
                break;
            case "C4":
                Map.localPosition = new Vector3(-85, 256, Map.localPosition.z);
                break;
            case "D1":
                Map.localPosition = new Vector3(-256, -256, Map.localPosition.z);
                break;
            case "D2":
                Map.localPosition = new Vector3(-256, -85, Map.localPosition.z);
                break;
            case "D3":
                Map.localPosition = new Vector3(-256, 85, Map.localPosition.z);
                break;
            case "D4":
                Map.localPosition = new Vector3(-256, 256, Map.localPosition.z);
                break;
        }

        // Stored because the full-screen view resets the map to zero and closing must put it back
        // here.
        currentPosMap = Map.localPosition;

        // Recomputed because the borders may have moved for the new area, and dot spacing depends
        // on this distance.
        generalDist = Vector2.Distance(cManager.borders[0].transform.position, cManager.borders[1].transform.position);
    }

    public void OpenMap()
    {
        // Ignored while dead, since Update closes the map itself in that case.
        if (gManager.isPlayerDead) { return; }
        StartCoroutine(OpenMapCorountine());
        // The banner is hidden while the map is open and shown again by CloseMap.
        FindObjectOfType<Admob_Runner>().BannerManager(false);
        // The event is named by the group-id constant, with one parameter named after the session
        // count and a value carrying the round number.
        FirebaseAnalytics.LogEvent(FirebaseAnalytics.ParameterGroupId, "session_" + GlobalData.SessionCount, "game_open_map" + GlobalData.RoundNumber);
    }

    public void CloseMap()
    {
        if (gManager.isPlayerDead) { return; }
        StartCoroutine(CloseMapCorountine());
        FindObjectOfType<Admob_Runner>().BannerManager(true);
    }

    IEnumerator OpenMapCorountine()
    {
        // The swap happens 0.25 s of scaled time after "Close" starts and before "Open" plays, so
        // the panel covers the re-parenting.
        GrayPanel.Play("Close");
        yield return new WaitForSeconds(0.25f);
        GrayPanel.Play("Open");
        Map.SetParent(transform);
        Map.localPosition = Vector2.zero;
        Map.localScale = Vector2.one;
        // The minimap frame under the first child is hidden and the mask turned off so the whole
        // map shows.
        transform.GetChild(0).gameObject.SetActive(false);
        isOpenedMap = true;
        Line.material = materialFromLine[0];
        MaskComponent.enabled = false;
    }
    IEnumerator CloseMapCorountine()
    {
        GrayPanel.Play("Close");
        yield return new WaitForSeconds(0.25f);
        GrayPanel.Play("Open");
        // Back under the first child's first child at the stored offset and 0.7 scale, with the
        // mask on again to crop it.
        Map.SetParent(transform.GetChild(0).GetChild(0));
        Map.localPosition = currentPosMap;
        Map.localScale = new Vector2(0.7f, 0.7f);
        transform.GetChild(0).gameObject.SetActive(true);
        Line.material = materialFromLine[1];
        isOpenedMap = false;
        MaskComponent.enabled = true;
    }
}

/*
 * Runs one round of a battle-royale-style match in a Unity scene. Awake activates a random level
 * from AllLevels, finds the player, camera, map and path managers, and sets the camera borders.
 * Start then spawns loot and starts a two-minute wave timer. Each frame Update advances the wave
 * countdown (WaveManager) and the closing sequence (CloseZone), damages the player inside closed
 * zones, lowers the player count through FalseDead, destroys inactive bots and detects a win.
 * Moving between levels and houses goes through TravelCorountine, and game over writes coins,
 * experience and mission values into GlobalData, saves them with PlayerPrefs and logs Firebase
 * Analytics events.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using Firebase.Analytics;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Players counted as alive; shown every frame and lowered by FalseDead. Update declares a win
    /// when it reaches 1, GameOverCorountine uses it for the title and rank, and SpawnBot uses it
    /// to choose between several bots, one bot or none.
    /// </summary>
    public int GeneralCountPlayers;
    /// <summary>
    /// Level roots. Awake activates one at random, Travel finds them by GameObject name, and
    /// SpawnLoot fills every entry, not just the active one.
    /// </summary>
    public List<GameObject> AllLevels;
    /// <summary>
    /// Loot prefabs grouped by index: SpawnLoot draws from indices 0–5, 6–7 and 8 to the end, so
    /// the array needs at least nine entries.
    /// </summary>
    public GameObject[] Loots;
    /// <summary>
    /// Update destroys and removes entries whose GameObject is no longer active in the hierarchy.
    /// </summary>
    public List<GameObject> AllBots = new List<GameObject>();
    public List<GameObject> AllWeapons = new List<GameObject>();
    /// <summary>
    /// Sprites picked at random for the dead-player popup shown by FalseDead.
    /// </summary>
    public List<Sprite> AllFlags = new List<Sprite>();
    public GameObject BotObj;
    /// <summary>
    /// Plays "Close" before a scene load or level swap and "Open" after the swap; the coroutines
    /// wait 0.5 s between the two.
    /// </summary>
    public Animator BlackPanel;
    /// <summary>
    /// Tint whose alpha ClosedZoneDamageManager sets to 0.177 inside a closed zone and to 0
    /// elsewhere.
    /// </summary>
    public Image BluePanel;
    public Text CountKillsText;

    /// <summary>
    /// Active level name. It is compared with "house" and with the box names in nameClosedZone, so
    /// a level counts as closed once a zone box with the same name has finished closing.
    /// </summary>
    public string currentNameLevel;

    /// <summary>
    /// Wave index that selects which box names WaveManager may close; CloseZone adds one after each
    /// closing. Values outside 1–6 match no case, so the timer text updates but nothing counts
    /// down.
    /// </summary>
    public int CountWave;
    public int CountKill;
    /// <summary>
    /// Set by GameOverCorountine after rewards are paid. It stops zone damage, FalseDead and the
    /// win check, and makes later GameOver calls do nothing.
    /// </summary>
    public bool isPlayerDead;

    /// <summary>
    /// Accumulated from Time.deltaTime, so it runs slower during SlowMotion.
    /// </summary>
    public float SessionTime;

    #region UI_Manager
    [Header("UI Manager")]
    public GameObject InputPlayer;
    public GameObject AllButtonsUi;
    public GameObject TravelButton;
    public GameObject TravelButtonHouse;
    /// <summary>
    /// GetArrowCurrentPath uses index 0 when the path target is left of the view, index 1 when it
    /// is right, and index 2 as a marker moved to the target's x when it is on screen.
    /// </summary>
    public GameObject[] ArrowsPath;
    public Text UiTimer;
    public Text GeneralCountPlayersText; 
    /// <summary>
    /// Popup whose child 0 holds the flag Image at child 0 and the name Text at child 1.
    /// </summary>
    public GameObject DeadInfoObj;
    #endregion
    #region UI_Window
    [Header("UI Window")]
    public GameObject GameOverWindow;
    public GameObject SettingWindows;
    #endregion
    #region GameOver_UI
    [Header("Game over UI")]
    public Text Nickname;
    public Text Title;
    public Text CountKillsGameOver;
    public Text NumberTop;
    public Text RewardCoin;
    public GameObject VideoRewardedButton;
    #endregion
    #region PRIVATE
    [HideInInspector]
    public string NameLevelTrigger;
    [HideInInspector]
    public GameObject targetHouse;
    [HideInInspector]
    public GameObject LevelIsCurrent;

    private GameObject currentLevels;
    private GameObject player;
    private CameraManager cManager;
    /// <summary>
    /// Player position stored on entering a house. TravelCorountine returns the player there when
    /// the destination has no child named after the level being left.
    /// </summary>
    private Vector2 savePos;
    private MapManager mManager;
    private PathManager pManager;

    /// <summary>
    /// Blocks a second travel while TravelCorountine is running.
    /// </summary>
    private bool isTravel;
    /// <summary>
    /// While true, Update clamps the player's x to the camera's visible width.
    /// </summary>
    private bool isHouse;
    /// <summary>
    /// False while WaveManager counts the wave timer down; true while CloseZone runs its 59-second
    /// closing countdown.
    /// </summary>
    private bool isClosed;
    private bool isSlowMotion;
    private bool isInClosedZone;
    private bool isWinner;
    private bool isRewarded;
    /// <summary>
    /// Reported as "_dead_zone" in the game-over analytics string.
    /// </summary>
    private bool isDeadInClosedZone;

    /// <summary>
    /// Seconds until the next zone damage tick; reset to 1, so the player takes 5 damage per second
    /// in a closed zone.
    /// </summary>
    private float timerClosedZone = 1;
    /// <summary>
    /// Together with seconds, this forms the wave countdown. Start sets 2 minutes with seconds at
    /// 0, so the first frame rolls over to 1:59 and the first wave closes after about 118 s.
    /// </summary>
    private float minutes;
    private float seconds;
    /// <summary>
    /// Closing countdown shown as "0:SS"; WaveManager sets it to 59 each time boxes are picked.
    /// </summary>
    private float secontToClosed;
    /// <summary>
    /// First fake death comes after 15 s; later gaps are whole numbers from 5 to 19 s, since the
    /// integer Random.Range excludes its maximum.
    /// </summary>
    private float falseDeadTimer = 15;

    private int[] numberNextClosedZone;
    /// <summary>
    /// Boxes picked by WaveManager for the current wave and animated, then blacked out, by
    /// CloseZone.
    /// </summary>
    private GameObject[] objNextClosedZone;
    private int countCloseZone;
    /// <summary>
    /// Twice the coins paid at game over; granted once more by isRewardedVideoADS.
    /// </summary>
    private int rewardedVideoCoin;
    /// <summary>
    /// This counter and the next two count level transfers, way-button presses and house entries;
    /// GameOverCorountine joins them into one analytics string.
    /// </summary>
    private int countTransferAnalitics;
    private int countWayAnalitics;
    private int countHouseAnalitics;

    private string statusFromAnalitics;

    /// <summary>
    /// Pool of names for the dead-player popup shown by FalseDead.
    /// </summary>
    private string[] allNames = new string[] { "Mendi", "Skeni", "Hanan", "Arnda", "Beoni", "Iarin", "Zamoi",
            "Manni", "Winny", "Yreva", "Uilov", "Ainge", "Nelis", "Ekoti", "Ofela", "Usite", "Eyorr", "Gesem",
            "Zilen", "Gahar", "Qakar", "Kache", "Dannd", "Obrin", "Xinen", "Onema", "Lbara", "Holav", "Benan",
            "Izahe", "Holek", "Erril", "Benta", "Quroa", "Pelvo", "Xiema", "Reval", "Rarel", "Cithe", "Kalel",
            "Jando", "Waris", "Geyko", "Iaven", "Yikaa", "Celol", "Dissi", "Frwea", "Laito", "Felyu" };

    /// <summary>
    /// Every box picked in any wave so far. WaveManager skips these names, so no box is picked
    /// twice.
    /// </summary>
    private List<GameObject> isCloseBoxObj = new List<GameObject>();
    #endregion
    #region HOUSES
    [Header("Houses")]
    public List<GameObject> AllHouses = new List<GameObject>();
    #endregion

    #region ZONE_TIMERS
    /// <summary>
    /// Names of boxes whose closing has finished; Update compares currentNameLevel with this list
    /// to set isInClosedZone.
    /// </summary>
    public List<string> nameClosedZone = new List<string>();
    #endregion

    private void Awake()
    {
        // The integer Random.Range excludes its maximum, so any index from 0 to Count−1 can be
        // picked.
        GameObject selectedLevel = AllLevels[Random.Range(0, AllLevels.Count)];
        selectedLevel.SetActive(true);

        FirebaseAnalytics.LogEvent(FirebaseAnalytics.ParameterGroupId, $"session_{GlobalData.SessionCount}", $"start_level_{selectedLevel.name.ToLower()}");

        // Finds the active level. If more than one level is active in the scene, the last one in
        // the list wins.
        for (int i = 0; i < AllLevels.Count; i++)
        {
            if (AllLevels[i].activeSelf)
            {
                currentLevels = AllLevels[i];
                currentNameLevel = currentLevels.name;
                LevelIsCurrent = currentLevels;
            }
        }

        // The managers must be found here, before NewBorders reads cManager below and before Start
        // calls mManager.
        player = GameObject.FindGameObjectWithTag("Player");
        cManager = FindObjectOfType<CameraManager>();
        mManager = FindObjectOfType<MapManager>();
        pManager = FindObjectOfType<PathManager>();

        NewBorders();
    }
    /// <summary>
    /// Runs after every Awake, so currentNameLevel and the manager references are already set when
    /// the map is positioned.
    /// </summary>
    private void Start()
    {
        mManager.RePosMap(currentNameLevel);
        SpawnLoot();

        minutes = 2;

        FirebaseAnalytics.LogEvent(FirebaseAnalytics.ParameterGroupId, $"session_{GlobalData.SessionCount}", $"start_game_scen{GlobalData.RoundNumber}");

        Nickname.text = GlobalData.Nickname;

        // Mission 6 is flagged and saved under the key "MissionValue6" each time a round starts.
        GlobalData.RoundCount++;
        GlobalData.MissionValue[6] = 1;
        PlayerPrefs.SetInt("MissionValue" + 6, GlobalData.MissionValue[6]);
        print("Mission 6: " + GlobalData.MissionValue[6]);
    }

    private void Update()
    {
        SessionTime += Time.deltaTime;

        // The travel buttons' shared parent is shown only while at least one of them is active.
        TravelButton.transform.parent.gameObject.SetActive(TravelButton.activeSelf || TravelButtonHouse.activeSelf);

        GetArrowCurrentPath();
        // This reads isInClosedZone before the line below recomputes it, so zone damage uses the
        // previous frame's value.
        ClosedZoneDamageManager();

        GeneralCountPlayersText.text = GeneralCountPlayers.ToString();

        // Find returns the matching name or null, so this is true only when the current level's
        // name is in nameClosedZone.
        isInClosedZone = currentNameLevel == nameClosedZone.Find(x => x == currentNameLevel);

        CountKillsText.text = CountKill.ToString();

        FalseDead();
        // WaveManager runs before CloseZone so that boxes picked this frame begin closing in the
        // same frame.
        WaveManager();
        CloseZone(numberNextClosedZone, objNextClosedZone);

        if (isHouse)
        {
            // Camera.main.aspect * orthographicSize is half the visible width, so this and the
            // next check keep the player inside the screen while in a house.
            if (player.transform.position.x > Camera.main.transform.position.x + Camera.main.aspect * Camera.main.orthographicSize)
            {
                player.transform.position = new Vector2(Camera.main.transform.position.x + Camera.main.aspect * Camera.main.orthographicSize, player.transform.position.y);
            }
            if (player.transform.position.x < Camera.main.transform.position.x - Camera.main.aspect * Camera.main.orthographicSize)
            {
                player.transform.position = new Vector2(Camera.main.transform.position.x - Camera.main.aspect * Camera.main.orthographicSize, player.transform.position.y);
            }
        }

        // Removing during the index loop shifts the next bot into slot i. That bot is skipped this
        // frame and checked on the next one.
        for (int i = 0; i < AllBots.Count; i++)
        {
            if (!AllBots[i].activeInHierarchy)
            {
                GameObject _temp = AllBots[i];
                AllBots.Remove(_temp);
                Destroy(_temp);
            }
        }

        // Setting isWinner first makes this run once. GameOverCorountine then pays the winner
        // reward, because isPlayerDead is still false.
        if (GeneralCountPlayers == 1 && !isWinner && !isPlayerDead)
        {
            isWinner = true;
            StartCoroutine(GameOverCorountine());
            GlobalData.MissionValue[4] = 1;

            PlayerPrefs.SetInt("MissionValue" + 4, GlobalData.MissionValue[4]);
            print("Mission 4: " + GlobalData.MissionValue[4]);
        }
    }
    #region BUTTONS
    /// <summary>
    /// Dispatches UI button names to the coroutine; names not listed in the switch do nothing.
    /// </summary>
    public void Buttons(string name)
    {
        StartCoroutine(ButtonsCorountine(name));
    }
    IEnumerator ButtonsCorountine(string name)
    {
        switch (name)
        {
            // Fades out, calls OffADSPurchase on Admob_Runner, waits for the fade, then loads the
            // "Main" scene.
            case "Main":
                BlackPanel.Play("Close");
                FindObjectOfType<Admob_Runner>().OffADSPurchase();
                yield return new WaitForSeconds(0.5f);
                // LoadScene completes on the next frame, so the settings-window analytics check
                // below still runs.
                SceneManager.LoadScene("Main");

                if (SettingWindows.activeSelf)
                {
                    FirebaseAnalytics.LogEvent(FirebaseAnalytics.ParameterGroupId, $"session_{GlobalData.SessionCount}", $"game_setting_main_button{GlobalData.RoundNumber}");
                }
                break;
            // Same as "Main", but also sets GlobalData.isLoading before the new scene starts.
            case "Replay":
                BlackPanel.Play("Close");
                FindObjectOfType<Admob_Runner>().OffADSPurchase();
                yield return new WaitForSeconds(0.5f);
                SceneManager.LoadScene("Main");

                GlobalData.isLoading = true;

                if (SettingWindows.activeSelf)
                {
                    FirebaseAnalytics.LogEvent(FirebaseAnalytics.ParameterGroupId, $"session_{GlobalData.SessionCount}", $"game_setting_replay_button{GlobalData.RoundNumber}");
                }
                break;
            // Plays the close animation, turns the banner back on, then hides the window after
            // 0.25 s.
            case "Close setting":
                SettingWindows.GetComponent<Animator>().Play("Close");
                FindObjectOfType<Admob_Runner>().BannerManager(true);
                yield return new WaitForSeconds(0.25f);
                SettingWindows.SetActive(false);
                break;
            // Only starts the video; the extra coins are paid when isRewardedVideoADS is called.
            case "Reward":
                FindObjectOfType<Admob_Runner>().ShowRewardedVideo();
                break;
        }




    }
    #endregion
    #region ClosedZoneDamage
    /// <summary>
    /// Example: staying 3 s in a closed zone gives three ticks of 5, or 15 damage. A tick that
    /// drops Health to 0 or below marks the death as a zone death for analytics.
    /// </summary>
    void ClosedZoneDamageManager()
    {
        if (!isPlayerDead)
        {
            BluePanel.color = isInClosedZone ? new Color(BluePanel.color.r, BluePanel.color.g, BluePanel.color.b, 0.177f) : new Color(BluePanel.color.r, BluePanel.color.g, BluePanel.color.b, 0);

            if (isInClosedZone)
            {
                if (timerClosedZone > 0)
                {
                    timerClosedZone -= Time.deltaTime;
                }
                else
                {
                    player.GetComponent<PlayerController>().Damage(5, 0, player.transform.position);
                    timerClosedZone = 1;

                    if (player.GetComponent<PlayerController>().Health <= 0)
                    {
                        isDeadInClosedZone = true;
                    }
                }
            }
        }
    }
    #endregion
    #region FalseDeadLogic
    /// <summary>
    /// Imitates another player dying. When the timer runs out and the player is alive, it lowers
    /// GeneralCountPlayers and shows the popup with a random flag and name. The count is lowered
    /// even when the popup is already showing.
    /// </summary>
    private void FalseDead()
    {
        if (falseDeadTimer > 0)
        {
            falseDeadTimer -= Time.deltaTime;
        }
        else if (!isPlayerDead)
        {
            falseDeadTimer = Random.Range(5, 20);
            GeneralCountPlayers--;
            SpawnDeadInfo(AllFlags[Random.Range(0, AllFlags.Count)], allNames[Random.Range(0, allNames.Length)]);
        }

    }
    /// <summary>
    /// Ignored while the popup is visible; otherwise fills the flag and name and hides the popup
    /// again after 3 s.
    /// </summary>
    public void SpawnDeadInfo(Sprite _flag, string nickName)
    {
        if (!DeadInfoObj.activeSelf)
        {
            DeadInfoObj.SetActive(true);
            DeadInfoObj.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = _flag;
            DeadInfoObj.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = nickName;

            StartCoroutine(DeadInfoCorountine());
        }
    }

    IEnumerator DeadInfoCorountine()
    {
        yield return new WaitForSeconds(3);

        DeadInfoObj.SetActive(false);
    }
    #endregion

    #region GAME_OVER_LOGIC
    public void GameOver()
    {
        StartCoroutine(GameOverCorountine());
    }
    /// <summary>
    /// The isPlayerDead check makes the rewards pay out once, even if this is started by both
    /// Update's win check and GameOver.
    /// </summary>
    IEnumerator GameOverCorountine()
    {
        if (!isPlayerDead)
        {
            InputPlayer.SetActive(false);
            AllButtonsUi.SetActive(false);
            // Example: with 7 players left the title reads "You were in the TOP 10!" and the rank
            // reads "#7". More than 10 gives the first text, and 1 gives the winner text.
            Title.text = GeneralCountPlayers > 10 ? "Better luck next time" : GeneralCountPlayers > 1 ? "You were in the TOP 10!" : "Winner winner stickman dinner!";
            NumberTop.text = "#" + GeneralCountPlayers.ToString();
            CountKillsGameOver.text = "Kills " + CountKill;

            //LEADBOARD
            GlobalData.LeadboardKills += CountKill;
            PlayerPrefs.SetInt("LeadboardKills", GlobalData.LeadboardKills);

            int rewardedCoin;

            // LEVELED
            if (GlobalData.LevelPlayer <= 4)
            {
                GlobalData.ExpPlayer += 1.2f;
            }
            else
            {
                GlobalData.ExpPlayer += 0.1f + CountKill * 0.01f;
            }

            // At most one level is gained per round. The surplus over 1 is kept, so 0.9 + 0.2
            // leaves 0.1 after leveling up.
            if (GlobalData.ExpPlayer >= 1)
            {
                GlobalData.LevelPlayer++;
                GlobalData.isReadyShowLevelUp = 1;
                PlayerPrefs.SetInt("isReadyShowLevelUp", 1);
                GlobalData.ExpPlayer -= 1;
                PlayerPrefs.SetInt("LevelPlayer", GlobalData.LevelPlayer);

            }
            PlayerPrefs.SetFloat("ExpPlayer", GlobalData.ExpPlayer);

            // REWARDE MONEY
            rewardedCoin = isWinner ? 80 + (CountKill * 2) : Random.Range(0, 10) + (CountKill * 2);

            rewardedVideoCoin = rewardedCoin * 2;
            GlobalData.Coin += rewardedCoin;
            PlayerPrefs.SetInt("Coin", GlobalData.Coin);

            GlobalData.MissionValue[5] += rewardedCoin;
            PlayerPrefs.SetInt("MissionValue" + 5, GlobalData.MissionValue[5]);
            print("Mission 5: " + GlobalData.MissionValue[5]);

            RewardCoin.text = rewardedCoin.ToString();

            // Set before the yield, so a second call during the half-second wait is already
            // blocked.
            isPlayerDead = true;

            yield return new WaitForSeconds(.5f);

            // Ads run only when GlobalData.NoADSPurchaser is 0; the banner is hidden behind the
            // game-over window.
            if (GlobalData.NoADSPurchaser == 0)
            {
                FindObjectOfType<Admob_Runner>().ShowInterstitial();

                FindObjectOfType<Admob_Runner>().BannerManager(false);
            }

            GameOverWindow.SetActive(true);

            var isWinnwerStatus = isWinner ? "_winner" : isDeadInClosedZone ? "_dead_zone" : "_dead_bot";

            // Example string: "tr:2_way:1_house:0_dead_bot", followed by the round number in the
            // logged event.
            var analiticsStats = $"tr:{countTransferAnalitics}_way:{countWayAnalitics}_house:{countHouseAnalitics}{isWinnwerStatus}";

            FirebaseAnalytics.LogEvent(FirebaseAnalytics.ParameterGroupId, $"session_{GlobalData.SessionCount}", $"is_game_over_{analiticsStats}{GlobalData.RoundNumber}");

            print(analiticsStats);

            print("----------GameOver----------");
        }
    }

    /// <summary>
    /// Pays rewardedVideoCoin once, on top of the coins already granted. With 92 coins paid at game
    /// over, the player ends with 92 + 184 = 276, and the label shows 184.
    /// </summary>
    public void isRewardedVideoADS()
    {
        if (!isRewarded)
        {
            GlobalData.Coin += rewardedVideoCoin;
            PlayerPrefs.SetInt("Coin", GlobalData.Coin);

            GlobalData.MissionValue[5] += rewardedVideoCoin;
            PlayerPrefs.SetInt("MissionValue" + 5, GlobalData.MissionValue[5]);
            print("Mission 5: " + GlobalData.MissionValue[5]);

            RewardCoin.text = rewardedVideoCoin.ToString();

            VideoRewardedButton.SetActive(false);

            isRewarded = true;
        }
    }
    #endregion
    /// <summary>
    /// Each level's spawn points are the children of the last child of its first child. Each spawn
    /// point gets one loot item, then each house gets one.
    /// </summary>
    void SpawnLoot()
    {
        for (int l = 0; l < AllLevels.Count; l++)
        {
            for (int i = 0; i < AllLevels[l].transform.GetChild(0).GetChild(AllLevels[l].transform.GetChild(0).childCount - 1).childCount; i++)
            {
                //parent
                Transform parentObject = AllLevels[l].transform.GetChild(0).GetChild(AllLevels[l].transform.GetChild(0).childCount - 1).GetChild(i);

                //loot;
                int rand = Random.Range(0, 101);
                // rand ranges from 0 to 100. Values 0–39 (40 of 101) pick indices 0–5, values
                // 40–89 pick 6 or 7, and values 90–100 pick from 8 to the end of the array.
                GameObject _loot = rand < 40 ? Loots[Random.Range(0, 6)] : rand >= 40 && rand < 90 ? Loots[Random.Range(6, 8)] : Loots[Random.Range(8, Loots.Length)];

                //Instantiate object
                GameObject _instatiateLoot = Instantiate(_loot, parentObject.position, _loot.transform.rotation);

                // Renaming to the prefab name drops the "(Clone)" suffix that Instantiate adds.
                _instatiateLoot.name = _loot.name;

                _instatiateLoot.transform.SetParent(parentObject);
            }
        }

        for (int i = 0; i < AllHouses.Count; i++)
        {
            Transform parentObject = AllHouses[i].transform.GetChild(1);

            int rand = Random.Range(0, 101);

            GameObject _loot = rand < 40 ? Loots[Random.Range(0, 6)] : rand >= 40 && rand < 90 ? Loots[Random.Range(6, 8)] : Loots[Random.Range(8, Loots.Length)];

            GameObject _instatiateLoot = Instantiate(_loot);

            _instatiateLoot.transform.SetParent(parentObject);
            _instatiateLoot.name = _loot.name;

            _instatiateLoot.transform.position = parentObject.position;
            // House loot is scaled to 30 after parenting, unlike the level loot above.
            _instatiateLoot.transform.localScale = new Vector2(30, 30);

        }
    }

    /// <summary>
    /// With more than 4 players counted, spawns count bots; with 2 to 4, spawns one; otherwise
    /// none. No bots spawn in the "house" level.
    /// </summary>
    public void SpawnBot(Transform curLevel, int count)
    {
        if (GeneralCountPlayers > 4)
        {
            if (currentNameLevel != "house")
            {
                for (int i = 0; i < count; i++)
                {
                    GameObject _bot = Instantiate(BotObj, curLevel);
                    _bot.name += Random.Range(0, 999);
                    // Integer Random.Range gives x from −15 to 14. The position is world space,
                    // set after parenting under curLevel.
                    _bot.transform.position = new Vector2(Random.Range(-15, 15), 0);
                }
            }
        }
        else if (GeneralCountPlayers > 1 && currentNameLevel != "house")
        {
            GameObject _bot = Instantiate(BotObj, curLevel);
            _bot.name += Random.Range(0, 999);
            _bot.transform.position = new Vector2(Random.Range(-15, 15), 0);
        }
    }

    /// <summary>
    /// Ignored while a slow motion is already running, so overlapping calls don't stack.
    /// </summary>
    public void SlowMotion(float time)
    {
        if (!isSlowMotion)
        {
            StartCoroutine(SlowMotionCorountine(time));
        }
    }
    IEnumerator SlowMotionCorountine(float time)
    {
        isSlowMotion = true;
        Time.timeScale = 0.45f;

        // WaitForSeconds counts scaled time, so at 0.45 a time of 1 lasts about 2.2 real seconds.
        yield return new WaitForSeconds(time);

        Time.timeScale = 1;
        isSlowMotion = false;
    }

    #region CLOSE_ZONE
    /// <summary>
    /// Each frame, while not closing, it rebuilds the list of this wave's candidate boxes, skipping
    /// any already in isCloseBoxObj, and counts the timer down. At 0:00 it picks random distinct
    /// candidates into objNextClosedZone and hands over to CloseZone. Waves 1–3 pick as many boxes
    /// as they list, so all of them close. Waves 4–6 share one list of four: wave 4 takes two, and
    /// waves 5 and 6 take one each of the remaining two.
    /// </summary>
    void WaveManager()
    {
        if (!isClosed)
        {
            // The label is written before the countdown below; "00" rounds the float, so 58.6
            // shows as "59".
            UiTimer.text = minutes.ToString("0") + ":" + seconds.ToString("00");

            List<GameObject> containerTempCurrent = new List<GameObject>();

            switch (CountWave)
            {
                case 1:
                    string[] names_first = new string[] { "B4", "C4", "D4", "D3", "D2" };

                    foreach (var _name in names_first)
                    {
                        bool isFind = false;
                        foreach (var item in isCloseBoxObj)
                        {
                            if (item.name == _name)
                            {
                                isFind = true;
                            }
                        }

                        if (!isFind)
                        {
                            containerTempCurrent.Add(pManager.ContainerBox.Find(x => x.name == _name));
                        }
                    }

                    //Second

                    if (seconds > 0)
                    {
                        seconds -= Time.deltaTime;
                    }
                    if (seconds <= 0)
                    {
                        if (minutes > 0)
                        {
                            seconds = 59;
                            minutes--;
                        }
                        else
                        {
                            // minutes and seconds stay at 0 after this, so once a closing ends,
                            // the next wave picks its boxes on its first frame with no new wait.
                            objNextClosedZone = new GameObject[5];

                            for (int i = 0; i < 5; i++)
                            {
                                // The picked box is removed from the candidate list, so the next
                                // pick can't repeat it.
                                int rand = Random.Range(0, containerTempCurrent.Count);
                                GameObject _temp = containerTempCurrent[rand];
                                containerTempCurrent.Remove(_temp);
                                objNextClosedZone[i] = _temp;
                                isCloseBoxObj.Add(_temp);
                            }

                            secontToClosed = 59;

                            isClosed = true;
                        }
                    }
                    break;
                case 2:
                    string[] names_second = new string[] { "B3", "C3", "C2", "D1" };

                    foreach (var _name in names_second)
                    {
                        bool isFind = false;
                        foreach (var item in isCloseBoxObj)
                        {
                            if (item.name == _name)
                            {
                                isFind = true;
                            }
                        }

                        if (!isFind)
                        {
                            containerTempCurrent.Add(pManager.ContainerBox.Find(x => x.name == _name));
                        }
                    }

                    //Second

                    if (seconds > 0)
                    {
                        seconds -= Time.deltaTime;
                    }
                    if (seconds <= 0)
                    {
                        if (minutes > 0)
                        {
                            seconds = 59;
                            minutes--;
                        }
                        else
                        {
                            objNextClosedZone = new GameObject[4];

                            for (int i = 0; i < 4; i++)
                            {
                                int rand = Random.Range(0, containerTempCurrent.Count);
                                GameObject _temp = containerTempCurrent[rand];
                                containerTempCurrent.Remove(_temp);
                                objNextClosedZone[i] = _temp;
                                isCloseBoxObj.Add(_temp);
                            }

                            secontToClosed = 59;

                            isClosed = true;
                        }
                    }
                    break;
                case 3:
                    string[] names_third = new string[] { "A4", "A3", "B2" };

                    foreach (var _name in names_third)
                    {
                        bool isFind = false;
                        foreach (var item in isCloseBoxObj)
                        {
                            if (item.name == _name)
                            {
                                isFind = true;
                            }
                        }

                        if (!isFind)
                        {
                            containerTempCurrent.Add(pManager.ContainerBox.Find(x => x.name == _name));
                        }
                    }

                    //Second

                    if (seconds > 0)
                    {
                        seconds -= Time.deltaTime;
                    }
                    if (seconds <= 0)
                    {
                        if (minutes > 0)
                        {
                            seconds = 59;
                            minutes--;
                        }
                        else
                        {
                            objNextClosedZone = new GameObject[3];

                            for (int i = 0; i < 3; i++)
                            {
                                int rand = Random.Range(0, containerTempCurrent.Count);
                                GameObject _temp = containerTempCurrent[rand];
                                containerTempCurrent.Remove(_temp);
                                objNextClosedZone[i] = _temp;
                                isCloseBoxObj.Add(_temp);
                            }

                            secontToClosed = 59;

                            isClosed = true;
                        }
                    }
                    break;

                case 4:
                    string[] names_forth = new string[] { "A2", "A1", "B1", "C1" };

                    foreach (var _name in names_forth)
                    {
                        bool isFind = false;
                        foreach (var item in isCloseBoxObj)
                        {
                            if (item.name == _name)
                            {
                                isFind = true;
                            }
                        }

                        if (!isFind)
                        {
                            containerTempCurrent.Add(pManager.ContainerBox.Find(x => x.name == _name));
                        }
                    }

                    //Second

                    if (seconds > 0)
                    {
                        seconds -= Time.deltaTime;
                    }
                    if (seconds <= 0)
                    {
                        if (minutes > 0)
                        {
                            seconds = 59;
                            minutes--;
                        }
                        else
                        {
                            objNextClosedZone = new GameObject[2];

                            for (int i = 0; i < 2; i++)
                            {
                                int rand = Random.Range(0, containerTempCurrent.Count);
                                GameObject _temp = containerTempCurrent[rand];
                                containerTempCurrent.Remove(_temp);
                                objNextClosedZone[i] = _temp;
                                isCloseBoxObj.Add(_temp);
                            }

                            secontToClosed = 59;

                            isClosed = true;
                        }
                    }
                    break;

                case 5:
                    string[] names_fifth = new string[] { "A2", "A1", "B1", "C1" };

                    foreach (var _name in names_fifth)
                    {
                        bool isFind = false;
                        foreach (var item in isCloseBoxObj)
                        {
                            if (item.name == _name)
                            {
                                isFind = true;
                            }
                        }

                        if (!isFind)
                        {
                            containerTempCurrent.Add(pManager.ContainerBox.Find(x => x.name == _name));
                        }
                    }

                    //Second

                    if (seconds > 0)
                    {
                        seconds -= Time.deltaTime;
                    }
                    if (seconds <= 0)
                    {
                        if (minutes > 0)
                        {
                            seconds = 59;
                            minutes--;
                        }
                        else
                        {
                            objNextClosedZone = new GameObject[1];

                            for (int i = 0; i < 1; i++)
                            {
                                int rand = Random.Range(0, containerTempCurrent.Count);
                                GameObject _temp = containerTempCurrent[rand];
                                containerTempCurrent.Remove(_temp);
                                objNextClosedZone[i] = _temp;
                                isCloseBoxObj.Add(_temp);
                            }

                            secontToClosed = 59;

                            isClosed = true;
                        }
                    }
                    break;

                case 6:
                    string[] names_sixth = new string[] { "A2", "A1", "B1", "C1" };

                    foreach (var _name in names_sixth)
                    {
                        bool isFind = false;
                        foreach (var item in isCloseBoxObj)
                        {
                            if (item.name == _name)
                            {
                                isFind = true;
                            }
                        }

                        if (!isFind)
                        {
                            containerTempCurrent.Add(pManager.ContainerBox.Find(x => x.name == _name));
                        }
                    }

                    //Second

                    if (seconds > 0)
                    {
                        seconds -= Time.deltaTime;
                    }
                    if (seconds <= 0)
                    {
                        if (minutes > 0)
                        {
                            seconds = 59;
                            minutes--;
                        }
                        else
                        {
                            objNextClosedZone = new GameObject[1];

                            for (int i = 0; i < 1; i++)
                            {
                                int rand = Random.Range(0, containerTempCurrent.Count);
                                GameObject _temp = containerTempCurrent[rand];
                                containerTempCurrent.Remove(_temp);
                                objNextClosedZone[i] = _temp;
                                isCloseBoxObj.Add(_temp);
                            }

                            secontToClosed = 59;

                            isClosed = true;
                        }
                    }
                    break;
            }
        }
    }
    /// <summary>
    /// During the 59-second countdown it shows "0:SS" and sets the isClosed animator flag on the
    /// picked boxes and the timer. When the countdown ends, each box is blacked out and recorded as
    /// closed, the wave number rises, and control returns to WaveManager.
    /// </summary>
    private void CloseZone(int[] numberZone, GameObject[] objZone)
    {
        if (isClosed)
        {
            if (secontToClosed > 0)
            {
                UiTimer.text = "0:" + secontToClosed.ToString("00");
                secontToClosed -= Time.deltaTime;
                for (int j = 0; j < objZone.Length; j++)
                {
                    objZone[j].GetComponent<Animator>().SetBool("isClosed", true);
                }
                UiTimer.GetComponent<Animator>().SetBool("isClosed", true);
            }
            else
            {
                for (int i = 0; i < objZone.Length; i++)
                {
                    objZone[i].GetComponent<Animator>().SetBool("isClosed", false);
                    objZone[i].GetComponent<Animator>().enabled = false;
                    // An opaque black color marks the box as closed once its animator is turned
                    // off.
                    objZone[i].GetComponent<Image>().color = new Color(0, 0, 0, 1);
                    // Adding the name here is what makes Update treat a level with this name as a
                    // damage zone.
                    nameClosedZone.Add(objZone[i].name);

                    // Removes the closed box from every box's Neighbor list, so path links no
                    // longer lead into it.
                    for (int j = 0; j < pManager.ContainerBox.Count; j++)
                    {
                        if (pManager.ContainerBox[j].GetComponent<NeighborManager>().Neighbor.Find(x => x == objZone[i]))
                        {
                            pManager.ContainerBox[j].GetComponent<NeighborManager>().Neighbor.Remove(objZone[i]);
                        }
                    }
                }
                UiTimer.GetComponent<Animator>().SetBool("isClosed", false);
                // The next WaveManager frame switches to the following wave's box list.
                CountWave++;

                FirebaseAnalytics.LogEvent(FirebaseAnalytics.ParameterGroupId, $"session_{GlobalData.SessionCount}", $"number_wave_zone{CountWave.ToString().ToLower()}{GlobalData.RoundNumber}");

                isClosed = false;
            }
        }
    }
    #endregion
    /// <summary>
    /// Runs only while the map's target image is shown. The target is the last CurBox entry whose
    /// name differs from the current level and matches a child of the current level. The arrows or
    /// marker then show where that child is relative to the camera.
    /// </summary>
    private void GetArrowCurrentPath()
    {
        if (mManager.ImageTarget.gameObject.activeSelf)
        {
            string nameTarget = string.Empty;

            foreach (var item in pManager.CurBox)
            {
                if (item.name != currentNameLevel && currentLevels.transform.Find(item.name))
                {
                    nameTarget = item.name;
                }
            }

            // The edge test uses the same half-width, aspect * orthographicSize, as the house
            // clamp in Update.
            if (currentLevels.transform.Find(nameTarget).position.x < Camera.main.transform.position.x - Camera.main.aspect * Camera.main.orthographicSize)
            {
                ArrowsPath[0].SetActive(true);
                ArrowsPath[1].SetActive(false);
                if (ArrowsPath[2].activeSelf)
                {
                    ArrowsPath[2].SetActive(false);
                }
            }
            else if (currentLevels.transform.Find(nameTarget).position.x > Camera.main.transform.position.x + Camera.main.aspect * Camera.main.orthographicSize)
            {
                ArrowsPath[1].SetActive(true);
                ArrowsPath[0].SetActive(false);
                if (ArrowsPath[2].activeSelf)
                {
                    ArrowsPath[2].SetActive(false);
                }
            }
            else
            {
                ArrowsPath[0].SetActive(false);
                ArrowsPath[1].SetActive(false);
                if (!ArrowsPath[2].activeSelf)
                {
                    ArrowsPath[2].SetActive(true);
                }

                // The marker keeps its own y and only follows the target's x.
                ArrowsPath[2].transform.position = new Vector2(currentLevels.transform.Find(nameTarget).position.x, ArrowsPath[2].transform.position.y);
            }
        }
        else
        {
            // With no target shown, every arrow is hidden; each check avoids calling SetActive
            // when nothing would change.
            if (ArrowsPath[0].activeSelf)
            {
                ArrowsPath[0].SetActive(false);
            }
            if (ArrowsPath[1].activeSelf)
            {
                ArrowsPath[1].SetActive(false);
            }
            if (ArrowsPath[2].activeSelf)
            {
                ArrowsPath[2].SetActive(false);
            }
        }

    }

    public void TravelButtonDown()
    {
        Travel(NameLevelTrigger);
        // The counter and event are logged for every press, even when Travel ignores it because a
        // travel is already running.
        countWayAnalitics++;
        FirebaseAnalytics.LogEvent(FirebaseAnalytics.ParameterGroupId, $"session_{GlobalData.SessionCount}", $"way_{NameLevelTrigger.ToLower()}{GlobalData.RoundNumber}");
    }
    public void TravelHouseButtonDown()
    {
        if (!isTravel)
        {
            // Stored so that leaving the house puts the player back where they entered.
            savePos = player.transform.position;
            StartCoroutine(TravelCorountine(currentLevels, targetHouse));
            countHouseAnalitics++;
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.ParameterGroupId, $"session_{GlobalData.SessionCount}", $"enter_house{GlobalData.RoundNumber}");
        }
    }

    /// <summary>
    /// A child of the level with a Collider2D whose offset.x is non-zero counts as a border. The
    /// first one found goes into slot 0 and each later one overwrites slot 1, so both slots must be
    /// null beforehand; TravelCorountine clears them before calling this.
    /// </summary>
    private void NewBorders()
    {
        if (currentLevels == null)
        {
            return;
        }

        for (int i = 0; i < currentLevels.transform.childCount; i++)
        {
            if (currentLevels.transform.GetChild(i).GetComponent<Collider2D>())
            {
                if (currentLevels.transform.GetChild(i).GetComponent<Collider2D>().offset.x != 0)
                {
                    if (cManager.borders[0] == null)
                    {
                        cManager.borders[0] = currentLevels.transform.GetChild(i);
                    }
                    else
                    {
                        cManager.borders[1] = currentLevels.transform.GetChild(i);
                    }

                }
            }
        }
    }

    public void Travel(string nameCase)
    {
        if (!isTravel)
        {
            // The destination is found by comparing level names with nameCase.
            StartCoroutine(TravelCorountine(currentLevels, AllLevels.Find(x => x.name == nameCase)));
            countTransferAnalitics++;
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.ParameterGroupId, $"session_{GlobalData.SessionCount}", $"transfer_{nameCase.ToLower()}{GlobalData.RoundNumber}");
        }
    }

    /// <summary>
    /// Fades to black, clears the camera borders, swaps the active level behind the fade, places
    /// the player and camera, updates the current-level fields, and spawns 1 to 4 bots in the new
    /// level. The border clear must happen before NewBorders runs below.
    /// </summary>
    IEnumerator TravelCorountine(GameObject levelA, GameObject levelB)
    {
        isTravel = true;

        BlackPanel.Play("Close");

        yield return new WaitForSeconds(0.5f);

        for (int i = 0; i < cManager.borders.Length; i++)
        {
            cManager.borders[i] = null;
        }

        BlackPanel.Play("Open");

        levelA.SetActive(false);
        levelB.SetActive(true);

        TravelButtonHouse.SetActive(false);

        if (levelB.name != "house")
        {
            // Entering a level from another level puts the player at the first child of the
            // destination's child named after the level being left. When no such child exists, as
            // when leaving a house, savePos is used.
            player.transform.position = levelB.transform.Find(levelA.name) ? levelB.transform.Find(levelA.name).GetChild(0).position : (Vector3)savePos;
            FindObjectOfType<CameraManager>().enabled = true;
        }
        else
        {
            // In a house the camera manager is off and Update's isHouse clamp limits the player
            // instead; the player's parent is moved 5 units left.
            FindObjectOfType<CameraManager>().enabled = false;
            player.transform.parent.position = new Vector2(player.transform.parent.position.x - 5, player.transform.parent.position.y);
        }

        currentLevels = levelB;
        LevelIsCurrent = currentLevels;
        currentNameLevel = currentLevels.name;

        // No yield comes after this point, so clearing the guard here cannot let a second travel
        // overlap this one.
        isTravel = false;
        TravelButton.SetActive(false);

        if (levelB.name != "house")
        {
            NewBorders();

            isHouse = false;
        }
        else
        {
            isHouse = true;
        }

        mManager.RePosMap(currentNameLevel);

        // Integer Random.Range(1, 5) gives 1 to 4. SpawnBot itself skips the house and checks the
        // player count.
        SpawnBot(LevelIsCurrent.transform, Random.Range(1, 5));
    }

    /// <summary>
    /// Only logs an analytics event.
    /// </summary>
    public void OpenSetting()
    {
        FirebaseAnalytics.LogEvent(FirebaseAnalytics.ParameterGroupId, $"session_{GlobalData.SessionCount}", $"game_open_setting_window");
    }

}

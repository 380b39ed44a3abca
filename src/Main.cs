/*
 * Runs the main menu scene. Awake copies saved progress from PlayerPrefs into the shared
 * GlobalData statics and into the daily-reward component. Start then fills the header UI, picks
 * the opening window and builds the avatar grid. Every window change runs as a coroutine with the
 * same steps: play BlackPanel "Close", wait 0.5 seconds, swap which window GameObjects are active,
 * then play "Open". Update refreshes the currency labels each frame and advances a timed loading
 * screen, which loads the "Game" scene when it finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Firebase.Analytics;

public class Main : MonoBehaviour
{
  [Header("Windows")]
  public GameObject StartLogoWindow;
  public GameObject CheckInternetWindow;
  public GameObject StartMainWindow;
  public GameObject MainWindow;
  public GameObject SettingWindow;
  public GameObject SelectFlagWindow;
  public GameObject SelectAvatarWindow;
  public GameObject ShopWindow;
  public GameObject LeaderboardWindow;
  public GameObject MissionWindow;
  public GameObject RewardWindow;

  [Header("The first start window")]
  public InputField NameInput;
  public Image FlagSelected;
  public List<Sprite> AllFalgSprite;

  [Header("Main window")]
  public Image FlagImageMain;
  public Text NicknameMain;
  public Text CoinMain;
  public Text CoinSelectAvatars;
  public Text GemsMain;
  public Text LevelMain;
  public Image ExpBar;

  [Header("Loading game")]
  public Text TitleLoading;
  public Image LoadingBar;
  public Animator MainAnim;
  public Animator LoadingAnim;
  /// <summary>
  /// When true, Update drives LoadingManager. It is set by Start when GlobalData.isLoading is set,
  /// or by StartLoadingCorountine, and it is cleared in the frame the Game scene load begins.
  /// </summary>
  private bool isLoading;
  /// <summary>
  /// Current LoadingManager stage: 0 is the server phase, 1 the player phase, 2 the ready phase.
  /// </summary>
  private int _stepsLoading;
  /// <summary>
  /// Player-phase ticks done so far; stage 1 ends after 10 of them.
  /// </summary>
  private int countLoadedPlayer;

  [Header("Avatars")]
  public Sprite[] AllAvatars;
  public Image[] AvatarsImage;
  [Space(5)]
  public Image[] AvatarGridImage;
  /// <summary>
  /// Index shared by AllAvatars, AvatarGridImage, priceAvatars and levelAvatars. LoadData restores
  /// it from PlayerPrefs, so the saved value must stay within those arrays.
  /// </summary>
  private int avatarSelectedNumber;

  [Header("No ADS Buttons")]
  public GameObject[] NoADSButtons;

  [Space(10)]
  public DayliReward dayManager;

  public Animator BlackPanel;

  /// <summary>
  /// Flag sprite name chosen on the start window. It reaches GlobalData and PlayerPrefs only when
  /// StartMainCorountine runs.
  /// </summary>
  private string nameFlag = "us";
  /// <summary>
  /// Countdown in seconds that every LoadingManager stage reuses; each stage sets it again before
  /// handing over to the next.
  /// </summary>
  private float timeProgress = 2;

  /// <summary>
  /// Coin cost per avatar index, read in parallel with levelAvatars. Both hold seven entries, and
  /// InitAvatars indexes levelAvatars by grid position, so AvatarGridImage must not be longer than
  /// seven.
  /// </summary>
  private int[] priceAvatars = new int[] { 0, 0, 0, 250, 350, 650, 1000 };
  /// <summary>
  /// Minimum player level per avatar index. For example, index 4 needs level 20 and costs 350
  /// coins.
  /// </summary>
  private int[] levelAvatars = new int[] { 1, 5, 10, 15, 20, 25, 30 };
  /// <summary>
  /// Runs before any Start in the scene, so GlobalData already holds the saved values when Start
  /// reads them.
  /// </summary>
  private void Awake()
  {
    LoadData();
    // Builds a suffix such as "_round_3" when RoundCount is 3; the analytics calls below append it
    // to their event values.
    GlobalData.RoundNumber = "_round_" + GlobalData.RoundCount;
  }

  void Start()
  {
    // SessionCount is bumped only while isFirstGame is true. It is then saved straight away so
    // that the next LoadData restores it.
    if (GlobalData.isFirstGame)
    {
      GlobalData.SessionCount++;
    }
    PlayerPrefs.SetInt("SessionCount", GlobalData.SessionCount);

    AnaliticsPlayerData();
    InitAvatars();

    // StartCoroutine runs the coroutine up to its first yield right here, so StartLogoCorountine
    // reads GlobalData.isLoading before the block below clears it.
    StartCoroutine(StartLogoCorountine());
    // List.Find returns null when no sprite name matches the saved flag, which leaves the image
    // without a sprite.
    FlagImageMain.sprite = AllFalgSprite.Find(x => x.name == GlobalData.nameFlag);
    NicknameMain.text = GlobalData.Nickname;
    LevelMain.text = GlobalData.LevelPlayer.ToString();
    ExpBar.fillAmount = GlobalData.ExpPlayer;

    // When GlobalData.isLoading is set on entering the scene, the main menu is skipped and the
    // loading screen starts at once. Clearing the flag means it takes effect only once.
    if (GlobalData.isLoading)
    {
      MainWindow.SetActive(false);
      LoadingAnim.gameObject.SetActive(true);
      isLoading = true;
      GlobalData.isLoading = false;
    }

    // An isFirstStart of 0 means the start window was already completed, so it is prefilled with
    // the saved nickname and flag.
    if (GlobalData.isFirstStart == 0)
    {
      NameInput.text = GlobalData.Nickname;
      FlagSelected.sprite = AllFalgSprite.Find(x => x.name == GlobalData.nameFlag);
      nameFlag = GlobalData.nameFlag;
    }

    // A NoADSPurchaser of 0 shows every No-ADS button; any other value hides them all.
    for (int i = 0; i < NoADSButtons.Length; i++)
    {
      if (GlobalData.NoADSPurchaser == 0)
      {
        NoADSButtons[i].SetActive(true);
      }
      else
      {
        NoADSButtons[i].SetActive(false);
      }
    }
  }

  /// <summary>
  /// Logs level, avatar number and flag only when isFirstStart is 0, that is, for a player who
  /// completed the start window earlier.
  /// </summary>
  private void AnaliticsPlayerData()
  {
    if (GlobalData.isFirstStart == 0)
    {
      FirebaseAnalytics.LogEvent("player_data", "number_level", GlobalData.LevelPlayer);
      FirebaseAnalytics.LogEvent("player_data", "number_avatar", GlobalData.AvatarNumber);
      FirebaseAnalytics.LogEvent("player_data", "selected_flags", GlobalData.nameFlag);
    }
  }

  /// <summary>
  /// Update calls this every frame, so the labels follow coin and gem changes made anywhere,
  /// including SelectAvatar purchases.
  /// </summary>
  private void TextManager()
  {
    CoinMain.text = GlobalData.Coin.ToString();
    CoinSelectAvatars.text = GlobalData.Coin.ToString();
    GemsMain.text = GlobalData.Diamond.ToString();
  }
  void Update()
  {
    LoadingManager();
    TextManager();

    // Pressing D deletes every PlayerPrefs key. The GlobalData values already in memory stay as
    // they are until LoadData runs again.
    if (Input.GetKeyDown(KeyCode.D))
    {
      PlayerPrefs.DeleteAll();
      print("Delete all data");
    }
  }

  /// <summary>
  /// Each key is read only if it exists, so on a fresh install GlobalData keeps its field defaults.
  /// Array entries use the key name plus the index, such as "isOpenedAvatars3". The loop bounds
  /// come from the in-memory arrays, so saved indexes beyond an array's length are ignored.
  /// </summary>
  private void LoadData()
  {
    if (PlayerPrefs.HasKey("SessionCount"))
    {
      GlobalData.SessionCount = PlayerPrefs.GetInt("SessionCount");
    }

    if (PlayerPrefs.HasKey("isReadyShowLevelUp"))
    {
      GlobalData.isReadyShowLevelUp = PlayerPrefs.GetInt("isReadyShowLevelUp");
    }

    // dayManager must be assigned before Awake runs, because its savedDate gets day, month and
    // year at indexes 0, 1 and 2, and its OpenedDays is filled below.
    if (PlayerPrefs.HasKey("Day"))
    {
      dayManager.savedDate[0] = PlayerPrefs.GetInt("Day");
    }
    if (PlayerPrefs.HasKey("Month"))
    {
      dayManager.savedDate[1] = PlayerPrefs.GetInt("Month");
    }
    if (PlayerPrefs.HasKey("Year"))
    {
      dayManager.savedDate[2] = PlayerPrefs.GetInt("Year");
    }

    if (PlayerPrefs.HasKey("isFirstStart"))
    {
      GlobalData.isFirstStart = PlayerPrefs.GetInt("isFirstStart");
    }
    if (PlayerPrefs.HasKey("Nickname"))
    {
      GlobalData.Nickname = PlayerPrefs.GetString("Nickname");
    }
    if (PlayerPrefs.HasKey("NumberFlag"))
    {
      // The flag's sprite name is stored under the key "NumberFlag", which StartMainCorountine
      // writes.
      GlobalData.nameFlag = PlayerPrefs.GetString("NumberFlag");
    }
    if (PlayerPrefs.HasKey("Coin"))
    {
      GlobalData.Coin = PlayerPrefs.GetInt("Coin");
    }
    if (PlayerPrefs.HasKey("Diamond"))
    {
      GlobalData.Diamond = PlayerPrefs.GetInt("Diamond");
    }

    if (PlayerPrefs.HasKey("AvatarNumber"))
    {
      GlobalData.AvatarNumber = PlayerPrefs.GetInt("AvatarNumber");
    }

    if (PlayerPrefs.HasKey("LevelPlayer"))
    {
      GlobalData.LevelPlayer = PlayerPrefs.GetInt("LevelPlayer");
    }
    if (PlayerPrefs.HasKey("ExpPlayer"))
    {
      GlobalData.ExpPlayer = PlayerPrefs.GetFloat("ExpPlayer");
    }

    if (PlayerPrefs.HasKey("avatarSelectedNumber"))
    {
      avatarSelectedNumber = PlayerPrefs.GetInt("avatarSelectedNumber");
    }
    if (PlayerPrefs.HasKey("SelectedSkin"))
    {
      GlobalData.SelectedSkin = PlayerPrefs.GetInt("SelectedSkin");
    }
    if (PlayerPrefs.HasKey("NoADSPurchaser"))
    {
      GlobalData.NoADSPurchaser = PlayerPrefs.GetInt("NoADSPurchaser");
    }
    if (PlayerPrefs.HasKey("LeadboardKills"))
    {
      GlobalData.LeadboardKills = PlayerPrefs.GetInt("LeadboardKills");
    }

    for (int i = 0; i < GlobalData.isOpenedAvatars.Length; i++)
    {
      if (PlayerPrefs.HasKey("isOpenedAvatars" + i))
      {
        GlobalData.isOpenedAvatars[i] = PlayerPrefs.GetInt("isOpenedAvatars" + i);
      }
    }
    for (int i = 0; i < GlobalData.isOpenedSkins.Length; i++)
    {
      if (PlayerPrefs.HasKey("isOpenedSkins" + i))
      {
        GlobalData.isOpenedSkins[i] = PlayerPrefs.GetInt("isOpenedSkins" + i);
      }
    }

    for (int i = 0; i < dayManager.OpenedDays.Length; i++)
    {
      if (PlayerPrefs.HasKey("OpenedDays" + i))
      {
        dayManager.OpenedDays[i] = PlayerPrefs.GetInt("OpenedDays" + i);
      }
    }

    for (int i = 0; i < GlobalData.ChestCount.Length; i++)
    {
      if (PlayerPrefs.HasKey("ChestCount" + i))
      {
        GlobalData.ChestCount[i] = PlayerPrefs.GetInt("ChestCount" + i);
      }
    }

    for (int i = 0; i < GlobalData.isOpenedChest.Length; i++)
    {
      if (PlayerPrefs.HasKey("isOpenedChest" + i))
      {
        GlobalData.isOpenedChest[i] = PlayerPrefs.GetInt("isOpenedChest" + i);
      }
    }

    if (PlayerPrefs.HasKey("CountDayliStars"))
    {
      GlobalData.CountDayliStars = PlayerPrefs.GetInt("CountDayliStars");
    }
    if (PlayerPrefs.HasKey("CountWeekStars"))
    {
      GlobalData.CountWeekStars = PlayerPrefs.GetInt("CountWeekStars");
    }
    if (PlayerPrefs.HasKey("isGetMission"))
    {
      GlobalData.isGetMission = PlayerPrefs.GetInt("isGetMission");
    }

    // isCompliteMission is read with MissionValue's loop index, so it must be at least as long as
    // MissionValue.
    for (int i = 0; i < GlobalData.MissionValue.Length; i++)
    {
      if (PlayerPrefs.HasKey("MissionValue" + i))
      {
        GlobalData.MissionValue[i] = PlayerPrefs.GetInt("MissionValue" + i);
      }

      if (PlayerPrefs.HasKey("isCompliteMission" + i))
      {
        GlobalData.isCompliteMission[i] = PlayerPrefs.GetInt("isCompliteMission" + i);
      }
    }
  }

  /// <summary>
  /// Only hides the buttons; it does not write NoADSPurchaser. On a later scene load, Start decides
  /// visibility from GlobalData.NoADSPurchaser.
  /// </summary>
  public void NoADSPurchase()
  {
    for (int i = 0; i < NoADSButtons.Length; i++)
    {
      NoADSButtons[i].SetActive(false);
    }
  }

  /// <summary>
  /// On the first game with no pending load, the logo stays up for 2.75 seconds, and then the
  /// internet-check window is activated while the logo is left active. Without isFirstGame, the
  /// logo is hidden and the check window shown at once. When loading, only the logo is hidden,
  /// because Start has already shown the loading screen.
  /// </summary>
  IEnumerator StartLogoCorountine()
  {
    if (GlobalData.isFirstGame)
    {
      if (!GlobalData.isLoading)
      {
        yield return new WaitForSeconds(2.75f);
        CheckInternetWindow.SetActive(true);
      }
      else
      {
        StartLogoWindow.SetActive(false);
      }
    }
    else
    {
      if (!GlobalData.isLoading)
      {
        StartLogoWindow.SetActive(false);
        CheckInternetWindow.SetActive(true);
      }
      else
      {
        StartLogoWindow.SetActive(false);
      }
    }
  }

  /// <summary>
  /// Runs a three-stage timed loading screen, one call per frame. The whole sequence takes about 4
  /// to 6 seconds before the Game scene load starts.
  /// </summary>
  void LoadingManager()
  {
    if (isLoading)
    {
      if (_stepsLoading == 0)
      {
        if (timeProgress > 0)
        {
          TitleLoading.text = "Connection server...";
          timeProgress -= Time.deltaTime;
          // After the first frame's subtraction the value drops below 2, so the bar shows 0.35
          // almost immediately. It jumps to 0.65 once the 2 seconds run out.
          if (timeProgress < 2)
          {
            LoadingBar.fillAmount = 0.35f;
          }
        }
        else
        {
          LoadingBar.fillAmount = 0.65f;
          // Short 0.1-second pause before the first player tick.
          timeProgress = 0.1f;
          _stepsLoading = 1;
        }
      }
      else if (_stepsLoading == 1)
      {
        if (timeProgress > 0)
        {
          timeProgress -= Time.deltaTime;
        }
        else
        {
          // Each of the ten ticks waits a random 0 to 0.2 seconds, so stage 1 lasts at most 0.1 +
          // 10 × 0.2 = 2.1 seconds.
          if (countLoadedPlayer < 10)
          {
            TitleLoading.text = "Connection player...";
            countLoadedPlayer++;
            timeProgress = Random.Range(0f, 0.2f);
          }
          else
          {
            _stepsLoading = 2;
            timeProgress = 2;
          }
        }
      }
      else if (_stepsLoading == 2)
      {
        if (timeProgress > 0)
        {
          TitleLoading.text = "Ready...";
          timeProgress -= Time.deltaTime;
          // The bar shows 0.95 until 0.5 seconds remain, then 1. For example, 1.6 seconds into the
          // stage, 0.4 remains and the bar is full.
          if (timeProgress < 2 && timeProgress > 0.5f)
          {
            LoadingBar.fillAmount = 0.95f;
          }
          if (timeProgress <= 0.5f)
          {
            LoadingBar.fillAmount = 1;
          }
        }
        else
        {
          StartCoroutine(StartGameCorountine());
          // Cleared in the same frame, so the scene-load coroutine starts only once.
          isLoading = false;
        }
      }
    }
  }
  /// <summary>
  /// The 0.5-second wait lets the BlackPanel close clip play before the "Game" scene replaces this
  /// one.
  /// </summary>
  IEnumerator StartGameCorountine()
  {
    BlackPanel.Play("Close");
    yield return new WaitForSeconds(0.5f);
    SceneManager.LoadScene("Game");
  }

  public void StartLoading()
  {
    StartCoroutine(StartLoadingCorountine());

    // Each event carries the parameter "session_N" with a value like "push_play_button_round_2"
    // when the round suffix is "_round_2".
    FirebaseAnalytics.LogEvent(FirebaseAnalytics.ParameterGroupId, "session_" + GlobalData.SessionCount, "push_play_button" + GlobalData.RoundNumber);
    FirebaseAnalytics.LogEvent(FirebaseAnalytics.ParameterGroupId, "session_" + GlobalData.SessionCount, "start_loading_game" + GlobalData.RoundNumber);
  }

  /// <summary>
  /// The main window's close clip plays for 0.5 seconds first. LoadingManager does nothing until
  /// isLoading is set at the end.
  /// </summary>
  IEnumerator StartLoadingCorountine()
  {
    MainAnim.Play("Close");
    yield return new WaitForSeconds(0.5f);
    LoadingAnim.gameObject.SetActive(true);
    isLoading = true;
  }

  /// <summary>
  /// With an empty name field, nothing happens and the player stays on the start window.
  /// </summary>
  public void StartMain()
  {
    if (NameInput.text == string.Empty)
    {
      return;
    }

    StartCoroutine(StartMainCorountine());

    if (GlobalData.isFirstStart == 1)
    {
      FirebaseAnalytics.LogEvent(FirebaseAnalytics.ParameterGroupId, "session_" + GlobalData.SessionCount, "number_level_" + GlobalData.LevelPlayer);
      FirebaseAnalytics.LogEvent(FirebaseAnalytics.ParameterGroupId, "session_" + GlobalData.SessionCount, "number_avatar_" + GlobalData.AvatarNumber);
      FirebaseAnalytics.LogEvent(FirebaseAnalytics.ParameterGroupId, "session_" + GlobalData.SessionCount, "selected_flags_" + GlobalData.nameFlag);
    }
  }

  public void OpenSelectedFlagWindow(bool open)
  {
    StartCoroutine(SelectFlagCorountine(open));
  }

  public void OpenSelectedAvatarWindow(bool open)
  {
    StartCoroutine(SelectAvatarCorountine(open));
  }

  /// <summary>
  /// Looks up the clicked image's sprite name in AllFalgSprite and shows it in both the start and
  /// main headers. The flag is saved only when StartMain runs.
  /// </summary>
  public void SelectFlag(Image image)
  {
    FlagSelected.sprite = AllFalgSprite.Find(x => x.name == image.sprite.name);
    FlagImageMain.sprite = FlagSelected.sprite;
    nameFlag = AllFalgSprite.Find(x => x.name == image.sprite.name).name;
    StartCoroutine(SelectFlagCorountine(false));
  }

  /// <summary>
  /// An avatar is usable only at or above its level. If it is owned, it is just selected. If not,
  /// it is bought when coins cover the price, and the unlock, the selection and the new balance are
  /// all saved. If the level or coins fall short, nothing changes. For example, at level 22 with
  /// 400 coins, tapping index 4 buys it and leaves 50 coins, while index 5 (level 25) is ignored.
  /// </summary>
  public void SelectAvatar(int number)
  {
    if (GlobalData.LevelPlayer >= levelAvatars[number])
    {
      if (GlobalData.isOpenedAvatars[number] == 1)
      {
        avatarSelectedNumber = number;
        PlayerPrefs.SetInt("avatarSelectedNumber", avatarSelectedNumber);

        foreach (Image item in AvatarsImage)
        {
          item.sprite = AllAvatars[number];
        }

        foreach (var item in AvatarGridImage)
        {
          item.enabled = false;
        }
        AvatarGridImage[number].enabled = true;
      }
      else
      {
        if (GlobalData.Coin >= priceAvatars[number])
        {
          GlobalData.isOpenedAvatars[number] = 1;
          PlayerPrefs.SetInt("isOpenedAvatars" + number, GlobalData.isOpenedAvatars[number]);

          avatarSelectedNumber = number;
          PlayerPrefs.SetInt("avatarSelectedNumber", avatarSelectedNumber);

          foreach (Image item in AvatarsImage)
          {
            item.sprite = AllAvatars[number];
          }

          foreach (var item in AvatarGridImage)
          {
            item.enabled = false;
          }
          AvatarGridImage[number].enabled = true;

          // Hides the purchased cell's second child. InitAvatars does the same for every owned
          // avatar above index 2.
          AvatarGridImage[number].transform.GetChild(1).gameObject.SetActive(false);

          GlobalData.Coin -= priceAvatars[number];
          PlayerPrefs.SetInt("Coin", GlobalData.Coin);
        }
      }
    }
    // Runs on every path, so the tints and highlight always match the current state.
    InitAvatars();
  }

  /// <summary>
  /// Applies the selected sprite to every avatar image and highlights only the selected grid cell.
  /// It then tints each cell's first child white when the avatar is both level-reached and owned,
  /// and gray otherwise. Indexes 0 to 2, which cost nothing, never have their second child hidden
  /// here.
  /// </summary>
  private void InitAvatars()
  {
    foreach (Image item in AvatarsImage)
    {
      item.sprite = AllAvatars[avatarSelectedNumber];
    }

    foreach (var item in AvatarGridImage)
    {
      item.enabled = false;
    }
    AvatarGridImage[avatarSelectedNumber].enabled = true;

    for (int i = 0; i < AvatarGridImage.Length; i++)
    {
      if (GlobalData.LevelPlayer >= levelAvatars[i])
      {
        if (GlobalData.isOpenedAvatars[i] == 1)
        {
          AvatarGridImage[i].transform.GetChild(0).GetComponent<Image>().color = Color.white;

          if (i > 2)
          {
            AvatarGridImage[i].transform.GetChild(1).gameObject.SetActive(false);
          }
        }
        else
        {
          AvatarGridImage[i].transform.GetChild(0).GetComponent<Image>().color = Color.gray;
        }
      }
      else
      {
        AvatarGridImage[i].transform.GetChild(0).GetComponent<Image>().color = Color.gray;
      }
    }
  }

  /// <summary>
  /// Saves the nickname and flag, and marks the start window as done by setting isFirstStart to 0.
  /// It waits 0.5 seconds, swaps to the main window and rebuilds the avatars. After another 0.5
  /// seconds it shows the daily reward.
  /// </summary>
  IEnumerator StartMainCorountine()
  {
    GlobalData.Nickname = NameInput.text;
    PlayerPrefs.SetString("Nickname", NameInput.text);
    NicknameMain.text = GlobalData.Nickname;

    GlobalData.nameFlag = nameFlag;
    PlayerPrefs.SetString("NumberFlag", nameFlag);

    BlackPanel.Play("Close");

    if (GlobalData.isFirstStart == 1)
    {
      GlobalData.isFirstStart = 0;
      PlayerPrefs.SetInt("isFirstStart", 0);
    }

    yield return new WaitForSeconds(0.5f);
    StartMainWindow.SetActive(false);
    MainWindow.SetActive(true);
    BlackPanel.Play("Open");

    InitAvatars();

    yield return new WaitForSeconds(0.5f);
    // The daily reward appears only after the panel has reopened on the main window.
    dayManager.ShowReward();
  }

  /// <summary>
  /// Switches between the start window and the flag picker; open chooses the direction.
  /// </summary>
  IEnumerator SelectFlagCorountine(bool open)
  {
    if (open)
    {
      BlackPanel.Play("Close");
      yield return new WaitForSeconds(0.5f);
      SelectFlagWindow.SetActive(true);
      StartMainWindow.SetActive(false);
      BlackPanel.Play("Open");
    }
    else
    {
      BlackPanel.Play("Close");
      yield return new WaitForSeconds(0.5f);
      SelectFlagWindow.SetActive(false);
      StartMainWindow.SetActive(true);
      BlackPanel.Play("Open");
    }
  }

  /// <summary>
  /// Switches between the start window and the avatar picker in the same way.
  /// </summary>
  IEnumerator SelectAvatarCorountine(bool open)
  {
    if (open)
    {
      BlackPanel.Play("Close");
      yield return new WaitForSeconds(0.5f);
      SelectAvatarWindow.SetActive(true);
      StartMainWindow.SetActive(false);
      BlackPanel.Play("Open");
    }
    else
    {
      BlackPanel.Play("Close");
      yield return new WaitForSeconds(0.5f);
      SelectAvatarWindow.SetActive(false);
      StartMainWindow.SetActive(true);
      BlackPanel.Play("Open");
    }
  }

  public void OpenSetting(bool isOpen)
  {
    StartCoroutine(OpenSettingCorountine(isOpen));

    // The same event is logged whether settings are being opened or closed.
    FirebaseAnalytics.LogEvent(FirebaseAnalytics.ParameterGroupId, "session_" + GlobalData.SessionCount, "main_push_setting_button" + GlobalData.RoundNumber);
  }

  IEnumerator OpenSettingCorountine(bool isOpen)
  {
    if (isOpen)
    {
      BlackPanel.Play("Close");
      yield return new WaitForSeconds(0.5f);
      SettingWindow.SetActive(true);
      MainWindow.SetActive(false);
      BlackPanel.Play("Open");
    }
    else
    {
      BlackPanel.Play("Close");
      yield return new WaitForSeconds(0.5f);
      SettingWindow.SetActive(false);
      MainWindow.SetActive(true);
      BlackPanel.Play("Open");
    }
  }

  /// <summary>
  /// name_screen is put in front of the event value, so the same button can be told apart by the
  /// screen it was pressed on.
  /// </summary>
  public void OpenEditorCharaters(string name_screen)
  {
    StartCoroutine(OpenEditorCorountine());

    FirebaseAnalytics.LogEvent(FirebaseAnalytics.ParameterGroupId, "session_" + GlobalData.SessionCount, name_screen + "push_editor_char_button" + GlobalData.RoundNumber);
  }

  /// <summary>
  /// Returns to the start window from either settings or the main window by deactivating both.
  /// </summary>
  IEnumerator OpenEditorCorountine()
  {
    BlackPanel.Play("Close");
    yield return new WaitForSeconds(0.5f);
    SettingWindow.SetActive(false);
    MainWindow.SetActive(false);
    StartMainWindow.SetActive(true);
    BlackPanel.Play("Open");
  }

  public void OpenShop()
  {
    StartCoroutine(OpenShopCorountine());

    FirebaseAnalytics.LogEvent(FirebaseAnalytics.ParameterGroupId, "session_" + GlobalData.SessionCount, "main_push_shop_button" + GlobalData.RoundNumber);
  }

  IEnumerator OpenShopCorountine()
  {
    BlackPanel.Play("Close");
    yield return new WaitForSeconds(0.5f);
    MainWindow.SetActive(false);
    ShopWindow.SetActive(true);
    // The shop receives tab index 0 here, 1 from OpenPurchaserCoin and 2 from OpenPurchaserGem.
    ShopWindow.GetComponent<Shop_Manager>().SelectWindow(0);
    BlackPanel.Play("Open");
  }

  public void CloseShop()
  {
    StartCoroutine(CloseShopCorountine());
  }

  IEnumerator CloseShopCorountine()
  {
    BlackPanel.Play("Close");
    yield return new WaitForSeconds(0.5f);
    MainWindow.SetActive(true);
    ShopWindow.SetActive(false);
    BlackPanel.Play("Open");
  }

  public void OpenPurchaserGem()
  {
    StartCoroutine(OpenPurchaserGemCorountine());

    FirebaseAnalytics.LogEvent(FirebaseAnalytics.ParameterGroupId, "session_" + GlobalData.SessionCount, "main_push_shop_gems_button" + GlobalData.RoundNumber);
  }

  IEnumerator OpenPurchaserGemCorountine()
  {
    BlackPanel.Play("Close");
    yield return new WaitForSeconds(0.5f);
    MainWindow.SetActive(false);
    ShopWindow.SetActive(true);
    ShopWindow.GetComponent<Shop_Manager>().SelectWindow(2);
    BlackPanel.Play("Open");
  }

  public void OpenPurchaserCoin()
  {
    StartCoroutine(OpenPurchaserCoinCorountine());
    FirebaseAnalytics.LogEvent(FirebaseAnalytics.ParameterGroupId, "session_" + GlobalData.SessionCount, "main_push_coin_gems_button" + GlobalData.RoundNumber);
  }

  IEnumerator OpenPurchaserCoinCorountine()
  {
    BlackPanel.Play("Close");
    yield return new WaitForSeconds(0.5f);
    MainWindow.SetActive(false);
    ShopWindow.SetActive(true);
    ShopWindow.GetComponent<Shop_Manager>().SelectWindow(1);
    BlackPanel.Play("Open");
  }

  public void OpenLeaderboard(bool isOpen)
  {
    StartCoroutine(OpenLeaderboardCorountine(isOpen));
    // Logged on both opening and closing.
    FirebaseAnalytics.LogEvent(FirebaseAnalytics.ParameterGroupId, "session_" + GlobalData.SessionCount, "main_opened_leaderboard" + GlobalData.RoundNumber);
  }

  IEnumerator OpenLeaderboardCorountine(bool isOpen)
  {
    if (isOpen)
    {
      BlackPanel.Play("Close");
      yield return new WaitForSeconds(0.5f);
      MainWindow.SetActive(false);
      LeaderboardWindow.SetActive(true);
      BlackPanel.Play("Open");
    }
    else
    {
      BlackPanel.Play("Close");
      yield return new WaitForSeconds(0.5f);
      MainWindow.SetActive(true);
      LeaderboardWindow.SetActive(false);
      BlackPanel.Play("Open");
    }

  }

  /// <summary>
  /// Unlike the other window coroutines, this one plays no fade. It shows the main window and
  /// brings up the daily reward 0.5 seconds later.
  /// </summary>
  public IEnumerator StartDaysCorountine()
  {
    MainWindow.SetActive(true);
    yield return new WaitForSeconds(0.5f);
    dayManager.ShowReward();
  }

  public void OpenMission(bool isOpen)
  {
    StartCoroutine(OpenMissionCorountine(isOpen));
  }

  IEnumerator OpenMissionCorountine(bool isOpen)
  {
    if (isOpen)
    {
      BlackPanel.Play("Close");
      yield return new WaitForSeconds(0.5f);
      MainWindow.SetActive(false);
      MissionWindow.SetActive(true);
      BlackPanel.Play("Open");
    }
    else
    {
      BlackPanel.Play("Close");
      yield return new WaitForSeconds(0.5f);
      MainWindow.SetActive(true);
      MissionWindow.SetActive(false);
      BlackPanel.Play("Open");
    }
  }

  public void OpenRewardChest(bool isOpen)
  {
    StartCoroutine(OpenRewardChestCorountine(isOpen));
  }

  IEnumerator OpenRewardChestCorountine(bool isOpen)
  {
    if (isOpen)
    {
      BlackPanel.Play("Close");
      yield return new WaitForSeconds(0.5f);
      MainWindow.SetActive(false);
      RewardWindow.SetActive(true);
      BlackPanel.Play("Open");
    }
    else
    {
      BlackPanel.Play("Close");
      yield return new WaitForSeconds(0.5f);
      MainWindow.SetActive(true);
      RewardWindow.SetActive(false);
      BlackPanel.Play("Open");
    }
  }
}

// The scene "Main" (the menu): one test for each of the jobs M1-M14 in shared/jobs.md, then the rules
// they rest on. Each drives the game as a player would, through the host's lines.
using System;
using System.Collections.Generic;
using System.Linq;
using CompleteProject;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Drives the menu scene the way a player would: it types into inputs, presses handlers and keys by
/// name through Run, waits in game seconds, then reads which windows are active, their texts and
/// sprites, GlobalData and PlayerPrefs. The static helpers at the top build the starting states.
/// These are a fresh launch, a named player, or saved preferences that a later Relaunch reads back,
/// since Relaunch clears the statics but keeps PlayerPrefs. Each numbered test covers one menu job,
/// and the tests after them check the rules those jobs depend on: prices, reward days, star
/// thresholds and card ranges. Waits are sized to the animations: 0.6 s for a window change, about
/// 1.1 s for a reward window closing, 1.8 s for a chest opening.
/// </summary>
public class MainTests : GameTest
{
    /// <summary>A new player's first launch, through the logo and the check-internet window.</summary>
    static void NewPlayer()
    {
        Launch();
        // Three seconds is when M1 sees the logo gone and the start window up, so the name input
        // can be used as soon as this returns.
        Wait(3);
    }

    /// <summary>A new player who typed a name and entered the main window; the day-0 reward is open.</summary>
    static void Named()
    {
        NewPlayer();
        Run("type NameInput Ann");
        Run("Main.StartMain");
        // 1.1 s lets the start window close and the day-0 reward window open; M7 relies on that
        // window being up.
        Wait(1.1f);
    }

    /// <summary>The next launch: the statics start afresh, the saved data stays; the main window is open.</summary>
    static void Relaunch()
    {
        // Clearing GlobalData first makes the following Launch load every value from PlayerPrefs,
        // as a real restart would.
        ResetGlobalData();
        Launch();
        // 3.4 s covers the three-second logo plus the half second after which M1 sees the
        // day-reward window appear for a returning player.
        Wait(3.4f);
    }

    /// <summary>What a returning player has saved: a name, and the day the daily rewards began.</summary>
    static void SaveReturningPlayer(int rewardsBeganDaysAgo = 0)
    {
        // Subtracting days from today moves the saved start date that many days back, so
        // DayRewards can put the player on any day of the week; for example 2 gives the date two
        // days before today.
        var began = DateTime.Today.AddDays(-rewardsBeganDaysAgo);
        // isFirstStart 0 is what M2 shows naming leaves behind, so the launch takes the returning
        // player's path to the main window.
        PlayerPrefs.SetInt("isFirstStart", 0);
        PlayerPrefs.SetString("Nickname", "Bob");
        PlayerPrefs.SetInt("Day", began.Day);
        PlayerPrefs.SetInt("Month", began.Month);
        PlayerPrefs.SetInt("Year", began.Year);
    }

    /// <summary>Today's missions as MissionManager saves them, with the progress rounds have saved.</summary>
    static void SaveMissions(int[] selected, params (int mission, int value)[] progress)
    {
        // Both the mission date and the week date are set to today, so the launch treats the saved
        // missions and stars as current instead of starting a new day or week.
        SaveMissionDate("", 0);
        SaveMissionDate("Week", 0);
        PlayerPrefs.SetInt("isGetMission", 1);
        // The index i is the case position in the mission window and selected[i] the mission
        // number shown there; new[] { 6, 0, 1, 2, 3 } puts mission 6 in case 0.
        for (int i = 0; i < selected.Length; i++) PlayerPrefs.SetInt("SelectedActiveMission" + i, selected[i]);
        // Progress is keyed by mission number, not by case: (6, 1) writes MissionValue6 = 1, which
        // M9 shows is enough for mission 6's gift.
        foreach (var (mission, value) in progress) PlayerPrefs.SetInt("MissionValue" + mission, value);
    }

    /// <summary>The day the missions (key "") or the week's stars (key "Week") began, as saved.</summary>
    static void SaveMissionDate(string key, int daysAgo)
    {
        var began = DateTime.Today.AddDays(-daysAgo);
        // key is appended to every name, so "" writes YearMission and "Week" writes
        // YearMissionWeek; MissionStars uses daysAgo 1 for a new day and 7 for a new week.
        PlayerPrefs.SetInt("YearMission" + key, began.Year);
        PlayerPrefs.SetInt("MouthMission" + key, began.Month);
        PlayerPrefs.SetInt("DayMission" + key, began.Day);
    }

    /// <summary>A chest timer that ran out at midnight, as a session before has saved it.</summary>
    static void SaveTimerRunOut()
    {
        // With isAddTime set, the launch reads a saved end of 0:00:00 on today's day, which has
        // already passed, so M3 and M8 see "Get Rewarded".
        PlayerPrefs.SetInt("isAddTime", 1);
        PlayerPrefs.SetInt("Hour", 0);
        PlayerPrefs.SetInt("Minute", 0);
        PlayerPrefs.SetInt("Second", 0);
        PlayerPrefs.SetInt("DayReward", DateTime.Today.Day);
    }

    static bool Active(string name) => Obj(name).activeInHierarchy;
    static string TextOf(string name) => Obj(name).GetComponent<Text>().text;
    static Image ImageOf(string name) => Obj(name).GetComponent<Image>();
    /// <summary>
    /// ?. turns a missing sprite into null, so a sprite-name assertion fails with a message instead
    /// of throwing.
    /// </summary>
    static string SpriteOf(string name) => ImageOf(name).sprite?.name;
    /// <summary>
    /// Mission cases are siblings of the CaseMission template under one parent, and slot picks a
    /// child by index; Missions_FiveADay checks that children 0-4 are named "0" to "4".
    /// </summary>
    static Transform Case(int slot) => Find<MissionManager>().CaseMission.transform.parent.GetChild(slot);
    /// <summary>
    /// Child 5 of a case is its button, and that button's child 1 holds the state text, such as
    /// "get", "2/5" or "Complite"; its child 0 is the progress fill M9 reads.
    /// </summary>
    static string CaseState(int slot) => Case(slot).GetChild(5).GetChild(1).GetComponent<Text>().text;

    /// <summary>The lines the game logs while the action runs.</summary>
    // ---- M1-M14 ----

    [Fact]
    public void M1_LogoThenCheckInternetThenFirstStartWindowOrMainWindow()
    {
        // The logo must still be up at 2.5 s and gone by 3 s; on a first launch the name window
        // follows, not the check-internet window.
        Launch();
        Wait(2.5f);
        Assert.True(Active("StartLogoWindow"));
        Assert.False(Active("StartMainWindow"));
        Wait(0.5f);
        Assert.False(Active("StartLogoWindow"));
        Assert.False(Active("CheckInternetWindow"));
        Assert.True(Active("StartMainWindow"));
        // isFirstGame false is what lets a later load of the scene skip the logo, as checked
        // below.
        Assert.False(GlobalData.isFirstGame);
        Assert.Equal(1, PlayerPrefs.GetInt("SessionCount"));

        Run("type NameInput Ann");
        Run("Main.StartMain");
        Wait(1.1f);
        SceneManager.LoadScene("Main"); // back from a round: the same launch, no logo
        Wait(0.1f);
        // A scene reload must neither show the logo nor count another session, so SessionCount
        // stays at 1.
        Assert.False(Active("StartLogoWindow"));
        Assert.True(Active("MainWindow"));
        Assert.Equal(1, PlayerPrefs.GetInt("SessionCount"));

        ResetGlobalData(); // the next launch: a returning player
        Launch();
        // At 2.9 s the main window is up but the day reward is not; it appears between 2.9 and 3.4
        // s, which is why Relaunch waits 3.4.
        Wait(2.9f);
        Assert.True(Active("MainWindow"));
        Assert.False(Active("StartMainWindow"));
        Assert.False(Active("DayRewardWindow"));
        Wait(0.5f);
        Assert.True(Active("DayRewardWindow"));
        // SessionCount rises once per launch: 1 on the first, 2 on this one.
        Assert.Equal(2, PlayerPrefs.GetInt("SessionCount"));
    }

    [Fact]
    public void M2_NewPlayerNamesAndFlagsThenEntersTheMainWindow()
    {
        NewPlayer();
        Run("type NameInput Ann");
        // true opens the flag window; the chosen flag is kept as its sprite name, here "de", both
        // on screen and in NumberFlag.
        Run("Main.OpenSelectedFlagWindow true");
        Wait(0.6f);
        Assert.True(Active("SelectFlagWindow"));
        Run("Main.SelectFlag de");
        Wait(0.6f);
        Assert.False(Active("SelectFlagWindow"));
        Assert.Equal("de", SpriteOf("FlagSelected"));
        // StartMain saves the nickname and flag and clears isFirstStart; the asserts read them
        // both from the main window and from PlayerPrefs.
        Run("Main.StartMain");
        Wait(0.6f);
        Assert.True(Active("MainWindow"));
        Assert.False(Active("StartMainWindow"));
        Assert.Equal("Ann", TextOf("NicknameMain"));
        Assert.Equal("de", SpriteOf("FlagImageMain"));
        Assert.Equal("Ann", PlayerPrefs.GetString("Nickname"));
        Assert.Equal("de", PlayerPrefs.GetString("NumberFlag"));
        Assert.Equal(0, PlayerPrefs.GetInt("isFirstStart"));
    }

    [Fact]
    public void M3_NextLaunchBringsBackSavedProgress()
    {
        NewPlayer();
        Run("type NameInput Ann");
        // The flag is chosen without opening its window; 0.6 s lets it apply before StartMain
        // saves it.
        Run("Main.SelectFlag fr");
        Wait(0.6f);
        Run("Main.StartMain");
        Wait(1.1f);
        // Taking the day-0 reward marks it taken, so after the relaunch the day-reward window
        // stays shut.
        Run("DayliReward.GetReward");
        // What rounds, the shop and the avatar window have saved since.
        PlayerPrefs.SetInt("Coin", 420);
        PlayerPrefs.SetInt("Diamond", 12);
        PlayerPrefs.SetInt("LevelPlayer", 7);
        PlayerPrefs.SetFloat("ExpPlayer", 0.5f);
        PlayerPrefs.SetInt("isOpenedAvatars1", 1);
        PlayerPrefs.SetInt("avatarSelectedNumber", 1);
        PlayerPrefs.SetInt("isOpenedSkins3", 1);
        PlayerPrefs.SetInt("SelectedSkin", 3);
        PlayerPrefs.SetInt("countReward", 2);
        SaveTimerRunOut();

        // Relaunch clears the statics, so every value below comes from PlayerPrefs; ChestCount[0]
        // is 1 from the day-0 reward taken above.
        Relaunch();
        Assert.Equal("Ann", TextOf("NicknameMain"));
        Assert.Equal("fr", SpriteOf("FlagImageMain"));
        Assert.Equal("420", TextOf("CoinMain"));
        Assert.Equal("12", TextOf("GemsMain"));
        Assert.Equal("7", TextOf("LevelMain"));
        Assert.Equal(0.5f, ImageOf("ExpBar").fillAmount);
        Assert.Equal("avatar1", SpriteOf("AvatarMain"));
        Assert.Equal(1, GlobalData.ChestCount[0]);
        Assert.Equal(3, GlobalData.SelectedSkin);
        Assert.Equal(1, GlobalData.isOpenedSkins[3]);
        Assert.Equal(1, GlobalData.isGetMission);
        Assert.False(Active("DayRewardWindow")); // the day-0 reward was taken
        Assert.Equal("Get Rewarded", TextOf("TimeText")); // the chest timer kept running while away
        // countReward goes from the saved 2 to 3 during this launch.
        Assert.Equal(3, PlayerPrefs.GetInt("countReward"));
    }

    [Fact]
    public void M4_AvatarOpensAtItsLevelForItsPrice()
    {
        Named();
        // Level 15 and 300 coins meet avatar 3's terms; the Coin of 50 asserted below shows its
        // price is 250.
        GlobalData.LevelPlayer = 15;
        GlobalData.Coin = 300;
        Run("Main.OpenEditorCharaters main_");
        Wait(0.6f);
        Run("Main.OpenSelectedAvatarWindow true");
        Wait(0.6f);
        Assert.True(Active("SelectAvatarWindow"));
        Assert.Equal("300", TextOf("CoinSelectAvatars"));
        Assert.False(Obj("Avatar0").transform.GetChild(1).gameObject.activeSelf); // a free avatar has no lock
        // Buying opens and selects the avatar at once: coins drop from 300 to 50 and are saved,
        // and the main avatar sprite changes.
        Run("Main.SelectAvatar 3");
        Assert.Equal(1, GlobalData.isOpenedAvatars[3]);
        Assert.Equal(50, GlobalData.Coin);
        Assert.Equal(50, PlayerPrefs.GetInt("Coin"));
        Assert.Equal(3, PlayerPrefs.GetInt("avatarSelectedNumber"));
        Assert.Equal("avatar3", SpriteOf("AvatarMain"));
        // Only the selected avatar's image is enabled, which is how the window marks the current
        // pick.
        Assert.True(ImageOf("Avatar3").enabled);
        Assert.False(ImageOf("Avatar0").enabled);
        Assert.False(Obj("Avatar3").transform.GetChild(1).gameObject.activeSelf);
        // A white tint on child 0 marks an opened avatar, together with its lock, child 1, being
        // hidden.
        Assert.Equal(Color.white, Obj("Avatar3").transform.GetChild(0).GetComponent<Image>().color);
        Run("Main.OpenSelectedAvatarWindow false");
        Wait(0.6f);
        Assert.True(Active("StartMainWindow"));
        Assert.False(Active("SelectAvatarWindow"));
    }

    [Fact]
    public void M5_WindowsOpenAndCloseThroughMainsHandlers()
    {
        Named();
        // Each entry is (open command, close command, window); the window name is also the
        // assertion message, so a failure names the window.
        var windows = new[]
        {
            ("Main.OpenSetting true", "Main.OpenSetting false", "SettingWindow"),
            ("Main.OpenEditorCharaters main_", "Main.StartMain", "StartMainWindow"),
            ("Main.OpenLeaderboard true", "Main.OpenLeaderboard false", "LeaderboardWindow"),
            ("Main.OpenMission true", "Main.OpenMission false", "MissionWindow"),
            ("Main.OpenRewardChest true", "Main.OpenRewardChest false", "RewardWindow"),
            ("Main.OpenShop", "Main.CloseShop", "ShopWindow"),
        };
        // Every window must replace MainWindow and give it back on close; the character editor is
        // left through StartMain, so its window is StartMainWindow.
        foreach (var (open, close, window) in windows)
        {
            Run(open);
            Wait(0.6f);
            Assert.True(Active(window), window);
            Assert.False(Active("MainWindow"), window);
            // Settings also shows the player: the name typed in Named and "us", the flag shown
            // when none was picked.
            if (window == "SettingWindow")
            {
                Assert.Equal("Ann", TextOf("NickNameSetting"));
                Assert.Equal("us", SpriteOf("FlagImageSetting"));
            }
            Run(close);
            Wait(0.6f);
            Assert.False(Active(window), window);
            Assert.True(Active("MainWindow"), window);
        }

        // On a later launch a new name in the editor keeps the saved flag.
        PlayerPrefs.SetString("NumberFlag", "fr");
        // NumberFlag is set before Relaunch so the flag comes from PlayerPrefs, not from the name
        // window.
        Relaunch();
        Run("Main.OpenEditorCharaters main_");
        Wait(0.6f);
        Run("type NameInput Olga");
        Run("Main.StartMain");
        Wait(1.1f);
        Assert.Equal("fr", PlayerPrefs.GetString("NumberFlag"));
        Run("Main.OpenSetting true");
        Wait(0.6f);
        Assert.Equal("Olga", TextOf("NickNameSetting"));
        Assert.Equal("fr", SpriteOf("FlagImageSetting"));
    }

    [Fact]
    public void M6_PlayRunsTheLoadingBarAndLoadsTheGame()
    {
        Named();
        var main = Find<Main>();
        var titles = new List<string>();
        Run("Main.StartLoading");
        // StartLoading first plays the main window's Close animation; the loading window is up by
        // 0.6 s.
        Assert.Equal("Close", main.MainAnim.state);
        Wait(0.6f);
        Assert.True(Active("LoadingWindow"));
        // At most 500 steps of 0.02 s, a ten-second cap, ending as soon as the active scene is no
        // longer Main.
        for (int frame = 0; frame < 500 && SceneManager.GetActiveScene().name == "Main"; frame++)
        {
            // Only changes are recorded, so each title appears once, in the order shown, however
            // many frames it stays.
            if (titles.LastOrDefault() != main.TitleLoading.text) titles.Add(main.TitleLoading.text);
            Wait(0.02f);
        }
        Assert.Equal(new[] { "Connection server...", "Connection player...", "Ready..." }, titles);
        // The bar is full by the time the Game scene takes over.
        Assert.Equal(1, main.LoadingBar.fillAmount);
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void M7_DailyRewardOfTheFirstDayGivesAChest()
    {
        Named();
        Assert.True(Active("DayRewardWindow"));
        // Child 4 marks the day that can be taken now: day 0 for a player who has just been named,
        // not day 1.
        Assert.True(Obj("Day0").transform.GetChild(4).gameObject.activeSelf);
        Assert.False(Obj("Day1").transform.GetChild(4).gameObject.activeSelf);
        Assert.False(Active("ButtonEffect"));
        // Day 0's reward is one tier-0 chest, saved as ChestCount0, and OpenedDays0 records the
        // day as taken.
        Run("DayliReward.GetReward");
        Assert.Equal(1, GlobalData.ChestCount[0]);
        Assert.Equal(1, PlayerPrefs.GetInt("ChestCount0"));
        Assert.Equal(1, PlayerPrefs.GetInt("OpenedDays0"));
        // By 0.9 s the reward window has closed and ButtonEffect has appeared.
        Wait(0.9f);
        Assert.False(Active("DayRewardWindow"));
        Assert.True(Active("ButtonEffect"));
    }

    [Fact]
    public void M8_TimedChestAfterARewardedVideo()
    {
        Named();
        // Right after naming, the chest timer reads between 0:00:00 and 0:00:05, so no chest is
        // ready and the video window cannot open.
        Assert.Matches(@"^0:00:0[0-5]$", TextOf("TimeText"));
        Run("DayliReward.OpenVideoReward");
        Assert.False(Active("RewardedVideoWindow")); // not yet

        // A run-out timer saved before the relaunch makes the chest ready, which shows as the
        // Complite animation state.
        SaveTimerRunOut();
        Relaunch();
        Assert.Equal("Get Rewarded", TextOf("TimeText"));
        Assert.Equal("Complite", Find<DayliReward>().RewardAnim.state);
        Run("DayliReward.OpenVideoReward");
        Assert.True(Active("RewardedVideoWindow"));
        Run("MainADSManage.ShowVideo");
        Wait(0.02f); // the video ends; the first menu's ad manager, destroyed, no longer answers it
        Assert.False(Active("RewardedVideoWindow"));
        Assert.True(Active("RewardedWindow"));
        // GetRewarded adds one tier-0 chest, saves it and shows WarningChest; the window is gone
        // within 1.1 s.
        Run("DayliReward.GetRewarded");
        Assert.Equal(1, GlobalData.ChestCount[0]);
        Assert.Equal(1, PlayerPrefs.GetInt("ChestCount0"));
        Assert.True(Active("WarningChest"));
        Wait(1.1f);
        Assert.False(Active("RewardedWindow"));
        Assert.Matches(@"^0:0[45]:\d\d$", TextOf("TimeText")); // the next chest in five minutes
    }

    [Fact]
    public void M9_DailyMissionsShowProgressAndPayTheirGift()
    {
        SaveReturningPlayer();
        // Missions 6, 0, 1, 2, 3 fill cases 0-4. Mission 6 has 1, enough for "get". Mission 0 has
        // 2 of 5, shown as 2/5 with a fill of 0.4.
        SaveMissions(new[] { 6, 0, 1, 2, 3 }, (6, 1), (0, 2));
        Relaunch();
        Run("Main.OpenMission true");
        Wait(0.6f);
        Assert.Equal("start the game", Case(0).GetChild(1).GetComponent<Text>().text);
        Assert.Equal("get", CaseState(0));
        Assert.True(Case(0).GetChild(5).GetComponent<Button>().interactable);
        Assert.Equal("30", Case(0).GetChild(4).GetChild(2).GetComponent<Text>().text); // experience in hundredths
        Assert.Equal("2/5", CaseState(1));
        Assert.Equal(0.4f, Case(1).GetChild(5).GetChild(0).GetComponent<Image>().fillAmount, 3);
        Assert.False(Case(1).GetChild(5).GetComponent<Button>().interactable);

        // Program.Run is called directly so its refusal text can be compared; case 1's button is
        // not interactable while its mission is unmet.
        Assert.Equal("the button for MissionManager.GetGift can't be pressed now", Program.Run("MissionManager.GetGift 1")); // not done
        // Mission 6's gift from zero gives 10 coins, 0.3 experience (the 30 shown, divided by 100)
        // and 20 stars on both the daily and the weekly count; the slider shows 20 of 100 as 0.2.
        Run("MissionManager.GetGift 0");
        Assert.Equal(10, GlobalData.Coin);
        Assert.Equal(0.3f, GlobalData.ExpPlayer, 3);
        Assert.Equal(20, GlobalData.CountDayliStars);
        Assert.Equal(20, GlobalData.CountWeekStars);
        Assert.Equal("20", TextOf("DayliStars"));
        Assert.Equal(0.2f, ImageOf("DayliSlider").fillAmount, 3);
        Assert.Equal("Complite", CaseState(0));
        // Child 6 is the done mark. isCompliteMission0 is keyed by case slot 0, not by mission 0,
        // which sits in case 1.
        Assert.True(Case(0).GetChild(6).gameObject.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("isCompliteMission0"));
    }

    [Fact]
    public void M10_AChestOpensIntoCards()
    {
        SaveReturningPlayer();
        // Two tier-1 chests and no others: only row 1 shows, and the no-chest text stays hidden.
        PlayerPrefs.SetInt("ChestCount1", 2);
        Relaunch();
        Run("Main.OpenRewardChest true");
        Wait(0.6f);
        Assert.True(Active("ChestRow1"));
        Assert.False(Active("ChestRow0"));
        Assert.False(Active("TextNoChest"));
        Assert.Equal("2", TextOf("ChestCount1"));

        // Selecting takes one chest at once, 2 to 1 on screen and in PlayerPrefs, before the open
        // panel appears.
        Run("Case_Manager.SelectedChest 1");
        Assert.Equal("1", TextOf("ChestCount1"));
        Assert.Equal(1, PlayerPrefs.GetInt("ChestCount1"));
        Wait(0.1f);
        Assert.True(Active("ChestOpenPanel"));
        Assert.Equal("chest1", SpriteOf("ChestImage"));
        Run("PlaceOfChestManager.OpenChest");
        // Opening swaps the sprite to its _opened form; 1.8 s later the cards are up.
        Assert.Equal("chest1_opened", SpriteOf("ChestImage"));
        Wait(1.8f);
        Assert.True(Active("CardPanel"));

        // A card pays either coins or gems, so their sum shows that something was paid without
        // knowing which.
        int wealth = GlobalData.Coin + GlobalData.Diamond;
        Run("PlaceOfChestManager.OpenCard 0");
        Run("PlaceOfChestManager.OpenCard 1");
        // BackButton stays hidden until three cards are open.
        Assert.False(Active("BackButton"));
        Run("PlaceOfChestManager.OpenCard 2");
        Assert.True(Active("BackButton"));
        Assert.True(GlobalData.Coin + GlobalData.Diamond > wealth);
        wealth = GlobalData.Coin + GlobalData.Diamond;
        Run("PlaceOfChestManager.OpenCard 3"); // the fourth card, with a rewarded video
        Wait(0.02f); // the video ends
        Assert.True(GlobalData.Coin + GlobalData.Diamond > wealth);
        Assert.Equal("Open", Obj("Card3").GetComponent<Animator>().state);
        Assert.False(Active("RewardedWindow")); // the video was the card's, not the timed chest's

        // Back closes the panel and resets OpenedCard to four zeros, so the next chest starts with
        // every card closed.
        Run("PlaceOfChestManager.BackButton");
        Wait(1.1f);
        Assert.False(Active("ChestOpenPanel"));
        Assert.False(Active("BackButton"));
        Assert.Equal(new int[4], Find<Case_Manager>().PlaceManager.OpenedCard);
    }

    [Fact]
    public void M11_ShopSellsEquipsAndTakesOffSkinsAndSellsCoins()
    {
        Named();
        GlobalData.Coin = 1000;
        GlobalData.Diamond = 50;
        Run("Main.OpenShop");
        Wait(0.6f);
        // The shop opens on the skins tab; SelectWindow 2 switches to gems and tints that tab's
        // button white.
        Assert.True(Active("SkinsTab"));
        Assert.Equal("1000", TextOf("CoinShop"));
        Run("Shop_Manager.SelectWindow 2");
        Assert.True(Active("GemsTab"));
        Assert.False(Active("SkinsTab"));
        Assert.Equal(Color.white, ImageOf("GemsTabButton").color);
        Run("Shop_Manager.SelectWindow 0");

        // SelectedSkin on an unbought skin previews it. Buying skin 0 costs 800 coins (1000 to
        // 200), and it opens, equips it and hides the confirm panel.
        Run("Shop_Manager.SelectedSkin 0");
        Assert.True(Active("Preview0"));
        Run("Shop_Manager.BuySkinCoin 0");
        Assert.Equal(200, GlobalData.Coin);
        Assert.Equal(1, PlayerPrefs.GetInt("isOpenedSkins0"));
        Assert.Equal(0, PlayerPrefs.GetInt("SelectedSkin"));
        Assert.False(Active("ConfimSkin"));
        var skin0 = Obj("Skin0").transform;
        // Child 1 of a skin entry marks the equipped skin, and its label reads equipid; other
        // bought skins read purchased.
        Assert.True(skin0.GetChild(1).gameObject.activeSelf);
        Assert.Equal("equipid", skin0.GetChild(0).GetChild(2).GetChild(1).GetComponent<Text>().text);

        Run("Shop_Manager.SelectedSkin 5");
        // Skin 5 costs 35 gems (50 to 15), and equipping it unequips skin 0.
        Run("Shop_Manager.BuySkinGems 5");
        Assert.Equal(15, GlobalData.Diamond);
        Assert.Equal(5, GlobalData.SelectedSkin);
        Assert.False(skin0.GetChild(1).gameObject.activeSelf);
        Assert.Equal("purchased", skin0.GetChild(0).GetChild(2).GetChild(1).GetComponent<Text>().text);

        Run("Shop_Manager.SelectedSkin 5"); // a bought skin, equipped: taken off
        Assert.Equal(-1, GlobalData.SelectedSkin);
        Assert.Equal(-1, PlayerPrefs.GetInt("SelectedSkin"));
        Assert.False(Obj("Skin5").transform.GetChild(1).gameObject.activeSelf);
        Run("Shop_Manager.SelectedSkin 0"); // a bought skin: equipped without paying
        Assert.Equal(0, GlobalData.SelectedSkin);
        Assert.Equal(200, GlobalData.Coin);

        // Coin pack 1 takes all 15 gems for 1500 coins: 200 becomes 1700, and the gems are saved
        // as 0.
        Run("Shop_Manager.BuyCoinInGems 1");
        Assert.Equal(1700, GlobalData.Coin);
        Assert.Equal(0, GlobalData.Diamond);
        Assert.Equal(0, PlayerPrefs.GetInt("Diamond"));
    }

    [Fact]
    public void M12_StoreAnswersUnpaid()
    {
        Named();
        // With purchasing unavailable, each purchase fails; the failure for the non-consumable
        // button names the no_ads product.
        Run("Purchaser.BuyConsumable 4pack");
        Run("Purchaser.BuyNonConsumable main_");
        Run("Purchaser.RestorePurchases");
        Assert.Contains("OnPurchaseFailed: FAIL. Product: '4pack', PurchaseFailureReason: PurchasingUnavailable", log);
        Assert.Contains("OnPurchaseFailed: FAIL. Product: 'no_ads', PurchaseFailureReason: PurchasingUnavailable", log);
        // No ProcessPurchase line means nothing was granted: gems stay 0, NoADSPurchaser stays 0,
        // and the no-ads button stays.
        Assert.DoesNotContain(log, line => line.StartsWith("ProcessPurchase"));
        Assert.Equal(0, GlobalData.Diamond);
        Assert.Equal(0, GlobalData.NoADSPurchaser);
        Assert.True(Active("NoADSButtonMain"));
    }

    [Fact]
    public void M13_LevelUpRewardAddsCoins()
    {
        SaveReturningPlayer();
        PlayerPrefs.SetInt("LevelPlayer", 6);
        // isReadyShowLevelUp 1 makes the main window show the level-6 reward as it opens.
        PlayerPrefs.SetInt("isReadyShowLevelUp", 1);
        Relaunch(); // the main window shows it as it opens
        Assert.True(Active("LevelRewardWindow"));
        Assert.Equal("6", TextOf("Level"));
        // The reward is 150 coins from zero, saved, and the flag is cleared so the window does not
        // come back.
        Run("StartMainWindow.GetRewardWindow");
        Assert.Equal(150, GlobalData.Coin);
        Assert.Equal(150, PlayerPrefs.GetInt("Coin"));
        Assert.Equal(0, PlayerPrefs.GetInt("isReadyShowLevelUp"));
        Assert.True(Obj("ParticleCoin").GetComponent<ParticleSystem>().isPlaying);
        Wait(0.9f);
        Assert.False(Active("LevelRewardWindow"));
    }

    [Fact]
    public void M14_KeysDeleteSavedDataAndFlyAChestIn()
    {
        Named();
        // G flies a tier-0 chest into the open panel; D deletes saved keys, checked here on the
        // name and isFirstStart.
        Run("key G");
        Wait(0.1f);
        Assert.True(Active("ChestOpenPanel"));
        Assert.Equal("chest0", SpriteOf("ChestImage"));
        Assert.True(PlayerPrefs.HasKey("Nickname"));
        Run("key D");
        Assert.False(PlayerPrefs.HasKey("Nickname"));
        Assert.False(PlayerPrefs.HasKey("isFirstStart"));
    }

    // ---- The rules the jobs rest on ----

    [Fact]
    public void Refusals_EmptyNameLockedOrUnaffordableAvatarNotEnoughCoinsOrGems()
    {
        NewPlayer();
        Run("Main.StartMain"); // no nickname typed
        Wait(1.1f);
        Assert.True(Active("StartMainWindow"));
        Assert.False(Active("MainWindow"));
        Assert.False(PlayerPrefs.HasKey("Nickname"));
        // No name is saved and isFirstStart stays 1, so the player is still at the name window.
        Assert.Equal(1, GlobalData.isFirstStart);

        Run("type NameInput Ann");
        Run("Main.StartMain");
        Wait(1.1f);
        GlobalData.Coin = 1000;
        GlobalData.LevelPlayer = 19;
        Run("Main.SelectAvatar 4"); // opens at level 20
        GlobalData.LevelPlayer = 30;
        Run("Main.SelectAvatar 6"); // costs 1000: affordable, but bought below
        GlobalData.Coin = 640;
        Run("Main.SelectAvatar 5"); // costs 650
        // Only avatar 6 opened: 4 needs level 20, and 5 costs 650 against 640 coins. Coin was set
        // to 640 after buying 6, and that 640 stays.
        Assert.Equal(0, GlobalData.isOpenedAvatars[4]);
        Assert.Equal(0, GlobalData.isOpenedAvatars[5]);
        Assert.Equal(1, GlobalData.isOpenedAvatars[6]);
        Assert.Equal("avatar6", SpriteOf("AvatarMain"));
        Assert.Equal(640, GlobalData.Coin);

        GlobalData.Coin = 799;
        GlobalData.Diamond = 4;
        Run("Main.OpenShop");
        Wait(0.6f);
        Run("Shop_Manager.SelectedSkin 0");
        Run("Shop_Manager.BuySkinCoin 0"); // 800 coins
        Run("Shop_Manager.BuySkinGems 0"); // 5 gems
        Run("Shop_Manager.BuyCoinInGems 0"); // 5 gems
        // Each refused buy leaves coins, gems, the skin's open flag and SelectedSkin -1 as they
        // were, and the confirm panel stays up.
        Assert.Equal(0, GlobalData.isOpenedSkins[0]);
        Assert.Equal(-1, GlobalData.SelectedSkin);
        Assert.True(Active("ConfimSkin"));
        Assert.Equal(799, GlobalData.Coin);
        Assert.Equal(4, GlobalData.Diamond);
    }

    [Fact]
    public void DayRewards_OneADayInTurn_ASkippedDayStartsAgain()
    {
        // The checks read totals kept across relaunches: 2 tier-0 chests after day 1, 350 coins
        // after day 2, a tier-2 chest, 10 gems, a tier-4 chest, and skin 8 on day 6.
        var rewards = new (int day, Func<bool> given)[]
        {
            (1, () => GlobalData.ChestCount[0] == 2),
            (2, () => GlobalData.Coin == 350),
            (3, () => GlobalData.ChestCount[2] == 1),
            (4, () => GlobalData.Diamond == 10),
            (5, () => GlobalData.ChestCount[4] == 1),
            (6, () => GlobalData.isOpenedSkins[8] == 1),
        };
        PlayerPrefs.SetInt("OpenedDays0", 1); // day 0: see M7
        foreach (var (day, given) in rewards)
        {
            // Rewards that began that many days ago make today that slot, and the slot's child 3
            // must be showing.
            SaveReturningPlayer(day);
            Relaunch();
            Assert.True(Active("DayRewardWindow"), "day " + day);
            Assert.True(Obj("Day" + day).transform.GetChild(3).gameObject.activeSelf, "day " + day);
            Run("DayliReward.GetReward");
            Assert.True(given(), "day " + day);
        }
        Assert.Equal(1, PlayerPrefs.GetInt("isOpenedSkins8"));
        Assert.Equal(350, PlayerPrefs.GetInt("Coin"));

        SaveReturningPlayer(7); // the week is over
        Relaunch();
        Assert.False(Active("DayRewardWindow"));

        // DeleteAll clears the week's progress, so only day 0 is marked taken.
        PlayerPrefs.DeleteAll();
        SaveReturningPlayer(2);
        PlayerPrefs.SetInt("OpenedDays0", 1); // day 1 was missed
        Relaunch();
        Assert.False(Active("DayRewardWindow"));
        // A skipped day restarts the week: no window opens, and the saved start date moves to
        // today.
        Assert.Equal(DateTime.Today.Day, PlayerPrefs.GetInt("Day"));
        Assert.Equal(DateTime.Today.Month, PlayerPrefs.GetInt("Month"));
    }

    [Fact]
    public void MissionStars_ChestsAt30_60_100DailyAnd700_1400Weekly_OnceADayAndWeek()
    {
        SaveReturningPlayer();
        // Missions 6, 4 and 7 are at 1 and missions 0 and 3 at 5, so the first four cases asserted
        // below are ready, and each gift adds 20 stars to both counts.
        SaveMissions(new[] { 6, 4, 7, 0, 3 }, (6, 1), (4, 1), (7, 1), (0, 5), (3, 5));
        PlayerPrefs.SetInt("CountDayliStars", 20);
        // 1360 weekly stars put the first gift at 1380 and the fourth at 1440.
        PlayerPrefs.SetInt("CountWeekStars", 1360);
        PlayerPrefs.SetInt("isOpenedChest3", 1); // the 700 chest of this week is had
        Relaunch();
        Run("Main.OpenMission true");
        Wait(0.6f);
        // numberChest holds the index of the chest flown in last.
        var place = Find<MissionManager>().PlaceManager;

        Run("MissionManager.GetGift 0"); // 40 and 1380 stars
        // 40 passes 30, opening chest 0; 1380 is under 1400, and chest 3 (700) was already had, so
        // only index 0 changes.
        Assert.Equal(new[] { 1, 0, 0, 1, 0 }, GlobalData.isOpenedChest);
        Assert.Equal(0, place.numberChest);
        Wait(0.1f);
        Assert.True(Active("ChestOpenPanel"));
        Assert.Equal("chest0", SpriteOf("ChestImage"));

        Run("MissionManager.GetGift 1"); // 60 and 1400
        Assert.Equal(new[] { 1, 1, 0, 1, 1 }, GlobalData.isOpenedChest);
        // Chest 1 (60) and chest 4 (1400) both open; numberChest is 4, the later of the two.
        Assert.Equal(4, place.numberChest);
        Run("MissionManager.GetGift 2"); // 80 and 1420: nothing new
        Assert.Equal(new[] { 1, 1, 0, 1, 1 }, GlobalData.isOpenedChest);
        Run("MissionManager.GetGift 3"); // 100
        Assert.Equal(new[] { 1, 1, 1, 1, 1 }, GlobalData.isOpenedChest);
        // 100 opens chest 2, the daily slider is full, and the counts and flags are saved.
        Assert.Equal(2, place.numberChest);
        Assert.Equal(1, ImageOf("DayliSlider").fillAmount);
        Assert.Equal("1440", TextOf("WeekStars"));
        Assert.Equal(100, PlayerPrefs.GetInt("CountDayliStars"));
        Assert.Equal(1, PlayerPrefs.GetInt("isOpenedChest2"));

        // A new day and a new week: the chests come again.
        SaveMissionDate("", 1);
        SaveMissionDate("Week", 7);
        Relaunch();
        // A new day and week clear every opened flag on launch.
        Assert.Equal(new[] { 0, 0, 0, 0, 0 }, GlobalData.isOpenedChest);
        // Fresh missions for the new day with only two ready; 690 weekly stars put the 700 chest
        // two gifts away.
        SaveMissions(new[] { 6, 4, 7, 0, 3 }, (6, 1), (4, 1));
        PlayerPrefs.SetInt("CountWeekStars", 690);
        Relaunch();
        Run("Main.OpenMission true");
        Wait(0.6f);
        Run("MissionManager.GetGift 0");
        Run("MissionManager.GetGift 1"); // 40 and 730 stars
        Assert.Equal(new[] { 1, 0, 0, 1, 0 }, GlobalData.isOpenedChest);
        // The 700 chest is index 3 and is saved again under isOpenedChest3.
        Assert.Equal(1, PlayerPrefs.GetInt("isOpenedChest3"));
    }

    [Fact]
    public void Missions_FiveADay_TheSameAgainThatDay_NewOnesTheNextDay()
    {
        Named();
        // Five different missions are drawn from numbers 0 to 13 on the first day.
        var chosen = GlobalData.SelectedActiveMission.ToArray();
        Assert.Equal(5, chosen.Distinct().Count());
        Assert.All(chosen, m => Assert.InRange(m, 0, 13));
        Assert.True(Obj("WarningMission").activeSelf);
        // Titles reads the five case titles in slot order so they can be compared across launches.
        string[] Titles() => Enumerable.Range(0, 5).Select(i => Case(i).GetChild(1).GetComponent<Text>().text).ToArray();
        var titles = Titles();
        Assert.Equal(new[] { "0", "1", "2", "3", "4" }, Enumerable.Range(0, 5).Select(i => Case(i).name));

        // goal holds each mission's target, indexed by mission number; saving that value meets the
        // mission, so if chosen[2] were 5 it would need 100.
        int[] goal = { 5, 15, 45, 5, 1, 100, 1, 1, 5, 5, 5, 5, 3, 5 };
        PlayerPrefs.SetInt("MissionValue" + chosen[2], goal[chosen[2]]); // a round met mission 2
        Relaunch();
        // On the same day the missions, their titles and their order are kept, and case 2 shows
        // get.
        Assert.Equal(chosen, GlobalData.SelectedActiveMission);
        Assert.Equal(titles, Titles());
        Assert.False(Obj("WarningMission").activeSelf);
        Assert.Equal("get", CaseState(2));
        Run("Main.OpenMission true");
        Wait(0.6f);
        Run("MissionManager.GetGift 2");

        // The taken gift survives a relaunch on the same day, and the cases are not added again,
        // so the parent still holds five cases and the template.
        Relaunch();
        Assert.Equal(titles, Titles());
        Assert.Equal("Complite", CaseState(2));
        Assert.True(Case(2).GetChild(6).gameObject.activeSelf);
        Assert.False(Case(1).GetChild(6).gameObject.activeSelf);
        Assert.Equal(6, Case(0).parent.childCount); // five cases and the template

        // A mission date one day old draws new missions, clears the daily stars and progress, and
        // shows WarningMission again.
        SaveMissionDate("", 1);
        Relaunch();
        // Only the new first mission is checked against yesterday's five.
        Assert.DoesNotContain(GlobalData.SelectedActiveMission[0], chosen);
        Assert.Equal(5, GlobalData.SelectedActiveMission.Distinct().Count());
        Assert.Equal(0, GlobalData.CountDayliStars);
        Assert.Equal(0, PlayerPrefs.GetInt("MissionValue" + chosen[2]));
        Assert.True(Obj("WarningMission").activeSelf);
        int today2 = GlobalData.SelectedActiveMission[2];
        PlayerPrefs.SetInt("MissionValue" + today2, goal[today2]); // a round met today's mission 2
        Relaunch();
        Assert.Equal("get", CaseState(2)); // yesterday's gift does not count today
        Assert.False(Case(2).GetChild(6).gameObject.activeSelf);
    }

    [Fact]
    public void CardRewards_CoinsOrGemsInTheRangeOfTheChestsTier()
    {
        // (min, max) per chest tier for coin and gem cards; amounts are expected from min to max -
        // 1, so tier-0 coins run from 5 to 24.
        var coins = new[] { (5, 25), (15, 45), (25, 80), (50, 100), (80, 150) };
        var gems = new[] { (1, 3), (1, 5), (3, 8), (5, 10), (8, 15) };
        SaveReturningPlayer();
        // One chest of each tier, opened in order from 0 to 4.
        for (int tier = 0; tier < 5; tier++) PlayerPrefs.SetInt("ChestCount" + tier, 1);
        Relaunch();
        Run("Main.OpenRewardChest true");
        Wait(0.6f);
        for (int tier = 0; tier < 5; tier++)
        {
            Run("Case_Manager.SelectedChest " + tier);
            Wait(0.1f);
            Run("PlaceOfChestManager.OpenChest");
            Wait(1.8f);
            for (int card = 0; card < 3; card++)
            {
                int coin = GlobalData.Coin, gem = GlobalData.Diamond;
                Run("PlaceOfChestManager.OpenCard " + card);
                var face = Obj("Card" + card).transform.GetChild(0);
                int amount = int.Parse(face.GetChild(1).GetChild(0).GetComponent<Text>().text);
                // The sprite on the face's child 0 tells a coin card from a gem card, and the
                // amount text sits under child 1.
                bool isCoin = face.GetChild(0).GetComponent<Image>().sprite.name == "coins";
                var (min, max) = isCoin ? coins[tier] : gems[tier];
                Assert.InRange(amount, min, max - 1);
                // Only the matching currency grows, and by exactly the amount shown.
                Assert.Equal(isCoin ? coin + amount : coin, GlobalData.Coin);
                Assert.Equal(isCoin ? gem : gem + amount, GlobalData.Diamond);
                Assert.Equal(isCoin ? "coin" : "gem", face.GetChild(1).GetChild(1).GetComponent<Image>().sprite.name);
            }
            int wealth = GlobalData.Coin + GlobalData.Diamond;
            Run("PlaceOfChestManager.OpenCard 1"); // an open card gives nothing more
            Assert.Equal(wealth, GlobalData.Coin + GlobalData.Diamond);
            Run("PlaceOfChestManager.BackButton");
            Wait(1.1f);
        }
        // After all five chests the totals are saved and no chest remains.
        Assert.Equal(GlobalData.Coin, PlayerPrefs.GetInt("Coin"));
        Assert.Equal(GlobalData.Diamond, PlayerPrefs.GetInt("Diamond"));
        Assert.True(Active("TextNoChest"));
    }

    [Fact]
    public void PaidAnswer_GemPacksAddGems_NoAdsHidesTheButtonsForGood()
    {
        Named();
        var purchaser = Find<Purchaser>();
        // Totals are cumulative: the packs add 50, 75, 125 and 175 gems, 425 in all.
        var packs = new[] { ("1pack", 50), ("2pack", 125), ("3pack", 250), ("4pack", 425) };
        foreach (var (id, total) in packs)
        {
            // ProcessPurchase is called directly with store products, which grants each pack as a
            // paid purchase and returns Complete.
            Assert.Equal(PurchaseProcessingResult.Complete, purchaser.ProcessPurchase(new PurchaseEventArgs(StoreProduct(id))));
            Assert.Equal(total, GlobalData.Diamond);
        }
        Assert.Equal(425, PlayerPrefs.GetInt("Diamond"));
        Assert.True(Active("NoADSButtonMain"));

        // no_ads saves NoADSPurchaser 1 and hides both no-ads buttons; after Relaunch the saved
        // flag keeps them hidden.
        purchaser.ProcessPurchase(new PurchaseEventArgs(StoreProduct("no_ads")));
        Assert.Equal(1, PlayerPrefs.GetInt("NoADSPurchaser"));
        Assert.False(Obj("NoADSButtonMain").activeSelf);
        Assert.False(Obj("NoADSButtonShop").activeSelf);
        Relaunch();
        Assert.False(Obj("NoADSButtonMain").activeSelf);
        Assert.False(Obj("NoADSButtonShop").activeSelf);
    }
}

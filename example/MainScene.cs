// The scene "Main" (the menu), built in code with the objects its scripts reach.
using System.Linq;
using CompleteProject;
using UnityEngine;
using static SceneKit;
using UIButton = UnityEngine.UI.Button;
using UIImage = UnityEngine.UI.Image;
using UIInput = UnityEngine.UI.InputField;

/// <summary>
/// MainScene builds the menu in the same way GameScene builds a round: one Build call creates the
/// objects and fills the scripts' public fields with them.
/// </summary>
static class MainScene
{
    /// <summary>The flags a player can pick; the scripts find them by sprite name, "us" is the default.</summary>
    static readonly string[] Flags = { "us", "gb", "de", "fr", "ru", "br", "jp" };

    /// <summary>
    /// Main, DayliReward and MissionManager are created first, because most of the windows below
    /// write straight into their fields.
    /// </summary>
    public static void Build()
    {
        Buttons.Clear();

        // The managers, each on an object that stays active so its coroutines keep running.
        var main = Obj("Main", null, typeof(Main)).GetComponent<Main>();
        // DayliReward shares the main window and the canvas particles with Main, and Main keeps it
        // as dayManager.
        var days = Obj("DayliReward", null, typeof(DayliReward)).GetComponent<DayliReward>();
        var missions = Obj("MissionManager", null, typeof(MissionManager)).GetComponent<MissionManager>();
        Obj("MainADSManage", null, typeof(MainADSManage));
        Obj("Purchaser", null, typeof(Purchaser));
        // Every window below is parented to this root canvas.
        var canvas = Ui("Canvas", null).transform;

        // flags[0] is "us", the flag the selection starts with.
        var flags = Flags.Select(Sprite).ToList();
        // There are seven avatar sprites and five chest sprites. The chest index picks matching
        // sprites across Case_Manager and PlaceOfChestManager.
        var avatars = Enumerable.Range(0, 7).Select(i => Sprite("avatar" + i)).ToArray();
        var chests = Enumerable.Range(0, 5).Select(i => Sprite("chest" + i)).ToArray();

        // The main window.
        var mainWindow = Window("MainWindow", canvas, typeof(Animator), typeof(StartMainWindow));
        var mw = mainWindow.transform;
        // One window object is assigned to both Main and DayliReward.
        main.MainWindow = days.MainWindow = mainWindow;
        main.MainAnim = mainWindow.GetComponent<Animator>();
        main.FlagImageMain = Image("FlagImageMain", mw);
        main.NicknameMain = Text("NicknameMain", mw);
        main.CoinMain = Text("CoinMain", mw);
        main.GemsMain = Text("GemsMain", mw);
        main.LevelMain = Text("LevelMain", mw);
        main.ExpBar = Image("ExpBar", mw);
        var avatarMain = Image("AvatarMain", mw);
        // This button becomes NoADSButtons[0]; the shop's button is [1].
        var noAdsMain = Ui("NoADSButtonMain", mw, typeof(UIButton));
        missions.WarningMission = Window("WarningMission", mw);
        missions.WarningChest = Window("WarningChest", mw);
        days.ButtonEffect = Ui("ButtonEffect", mw);
        var timedChest = Ui("TimedChest", mw, typeof(Animator));
        days.RewardAnim = timedChest.GetComponent<Animator>();
        days.TimeText = Text("TimeText", timedChest.transform);

        // The name-and-flag window (also the character editor).
        var startMain = Window("StartMainWindow", canvas);
        main.StartMainWindow = startMain;
        main.NameInput = Ui("NameInput", startMain.transform, typeof(UIInput)).GetComponent<UIInput>();
        // The selected-flag image starts with the first flag, "us".
        main.FlagSelected = Image("FlagSelected", startMain.transform, flags[0]);
        var avatarStart = Image("AvatarStart", startMain.transform);
        // Index 0 is the start window's avatar and index 1 the main window's.
        main.AvatarsImage = new[] { avatarStart, avatarMain };
        main.AllAvatars = avatars;
        main.AllFalgSprite = flags;

        // The level-up reward, which the main window shows when it first opens.
        var levelReward = Window("LevelRewardWindow", canvas, typeof(Animator));
        // The reward's Coin, Title and Level sit two levels down, under Panel then Reward.
        var levelPanel = Ui("Reward", Ui("Panel", levelReward.transform).transform).transform;
        Ui("Coin", levelPanel);
        Ui("Title", levelPanel);
        Text("Level", levelPanel);
        var startMainWindow = mainWindow.GetComponent<StartMainWindow>();
        startMainWindow.LevelRewardWindow = levelReward;
        Button("StartMainWindow.GetRewardWindow", levelReward);
        startMainWindow.ParticleCoin = Obj("ParticleCoin", canvas, typeof(ParticleSystem)).GetComponent<ParticleSystem>();

        // Flags and avatars.
        main.SelectFlagWindow = Window("SelectFlagWindow", canvas);
        // Each flag image takes its sprite's name, the same name the scripts match on.
        foreach (var flag in flags) Image(flag.name, main.SelectFlagWindow.transform, flag);

        main.SelectAvatarWindow = Window("SelectAvatarWindow", canvas);
        var sa = main.SelectAvatarWindow.transform;
        main.CoinSelectAvatars = Text("CoinSelectAvatars", sa);
        main.AvatarGridImage = avatars.Select((sprite, i) =>
        {
            var frame = Image("Avatar" + i, sa);
            Image("Picture", frame.transform, sprite);
            // Only the avatars with a price (3-6) show a lock; the free ones keep theirs closed,
            // as Main.SelectAvatar hides child 1 on every avatar it opens.
            if (i > 2) Ui("Lock", frame.transform); else Window("Lock", frame.transform);
            // Each frame has the picture as child 0 and the lock as child 1.
            return frame;
        }).ToArray();

        // Settings.
        main.SettingWindow = Window("SettingWindow", canvas, typeof(Setting_Main_Manager));
        var setting = main.SettingWindow.GetComponent<Setting_Main_Manager>();
        setting.NickName = Text("NickNameSetting", main.SettingWindow.transform);
        setting.FlagImage = Image("FlagImageSetting", main.SettingWindow.transform);

        // The shop: tabs for skins, coins and gems.
        main.ShopWindow = Window("ShopWindow", canvas, typeof(Shop_Manager));
        var shop = main.ShopWindow.GetComponent<Shop_Manager>();
        var sw = main.ShopWindow.transform;
        // The tabs are indexed 0 skins, 1 coins, 2 gems. The tab button images use the same order,
        // and only the skins tab is made with Ui.
        shop.ShopWindow = new[] { Ui("SkinsTab", sw), Window("CoinsTab", sw), Window("GemsTab", sw) };
        shop.ButtonSelectedImage = new[] { Image("SkinsTabButton", sw), Image("CoinsTabButton", sw), Image("GemsTabButton", sw) };
        // Ten skin cases. Card is child 0 and Equipped child 1. Inside Card the order is Picture,
        // Name, Price, Lock, and Price holds Cost and a hidden Status text.
        shop.SkinsCases = Enumerable.Range(0, 10).Select(i =>
        {
            var skin = Ui("Skin" + i, shop.ShopWindow[0].transform);
            var card = Ui("Card", skin.transform).transform;
            Ui("Picture", card);
            Ui("Name", card);
            var price = Ui("Price", card).transform;
            Ui("Cost", price);
            Text("Status", price).gameObject.SetActive(false);
            Ui("Lock", card);
            Window("Equipped", skin.transform);
            return skin;
        }).ToArray();
        shop.ConfimSkin = Window("ConfimSkin", sw);
        // Ten previews, one per skin case index.
        for (int i = 0; i < 10; i++) Window("Preview" + i, shop.ConfimSkin.transform);
        shop.Coin = Text("CoinShop", sw);
        shop.Gems = Text("GemsShop", sw);
        // The second no-ads button lives in the gems tab, ShopWindow[2].
        main.NoADSButtons = new[] { noAdsMain, Ui("NoADSButtonShop", shop.ShopWindow[2].transform, typeof(UIButton)) };
        Button("Purchaser.BuyNonConsumable", main.NoADSButtons);

        main.LeaderboardWindow = Window("LeaderboardWindow", canvas);

        // Daily missions: the case template is the only child of its list until the copies come.
        main.MissionWindow = Window("MissionWindow", canvas);
        var ms = main.MissionWindow.transform;
        missions.DayliSliderImage = Image("DayliSlider", ms);
        missions.DayliStarText = Text("DayliStars", ms);
        missions.WeekStarText = Text("WeekStars", ms);
        missions.IconChest = Enumerable.Range(0, 5).Select(i => Ui("IconChest" + i, ms)).ToArray();
        missions.IconMission = Enumerable.Range(0, 3).Select(i => Sprite("mission" + i)).ToArray();
        // The template's children fall in the order Icon 0, Title 1, Description 2, Stars 3,
        // Reward 4, GetButton 5, Complete 6.
        var template = Window("CaseMission", Ui("MissionList", ms).transform).transform;
        Image("IconImage", Ui("Icon", template).transform);
        Text("Title", template);
        Text("Description", template);
        Text("Stars", template);
        var reward = Ui("Reward", template).transform;
        Text("Coins", reward);
        Ui("ExpIcon", reward);
        Text("Exp", reward);
        var getButton = Ui("GetButton", template, typeof(UIButton));
        // The get button starts not interactable.
        getButton.GetComponent<UIButton>().interactable = false;
        Image("Progress", getButton.transform);
        Text("State", getButton.transform);
        Window("Complete", template);
        missions.CaseMission = template.gameObject;
        // GetChild(5) is the template's GetButton. If v[0] is not a GameObject, the
        // null-conditional yields a one-element array holding null.
        Button("MissionManager.GetGift", v => new[] { (v[0] as GameObject)?.transform.GetChild(5).gameObject });

        // Reward chests: the list of chests, the flying chest and the panel where a chest opens.
        main.RewardWindow = Window("RewardWindow", canvas, typeof(Case_Manager));
        var cases = main.RewardWindow.GetComponent<Case_Manager>();
        var content = Ui("Content", main.RewardWindow.transform).transform;
        // Five rows, one per chest kind; row i shows chest sprite i and its count text.
        var rows = Enumerable.Range(0, 5).Select(i => Window("ChestRow" + i, content).transform).ToArray();
        cases._content = (RectTransform)content;
        // The chest images take the sprites by index, so AllChest[i] shows chests[i].
        cases.AllChest = rows.Select((row, i) => Image("Chest" + i, row, chests[i]).gameObject).ToArray();
        cases.CountsChestText = rows.Select((row, i) => Text("ChestCount" + i, row)).ToArray();
        cases.TextNoChest = Ui("TextNoChest", main.RewardWindow.transform);
        cases.Coin = Text("CoinChests", main.RewardWindow.transform);
        cases.Gems = Text("GemsChests", main.RewardWindow.transform);

        var flyingChest = Window("FlyingChest", canvas, typeof(UIImage));
        var panel = Window("ChestOpenPanel", canvas, typeof(PlaceOfChestManager), typeof(Animator));
        var place = panel.GetComponent<PlaceOfChestManager>();
        place.ChestPanel = Ui("ChestPanel", panel.transform);
        place.ChestImage = Image("ChestImage", place.ChestPanel.transform);
        place.CardPanel = Window("CardPanel", panel.transform);
        // Four reward cards, each with Face as child 0 holding a big icon and a Reward holder with
        // Amount and a small icon.
        place.Cards = Enumerable.Range(0, 4).Select(i =>
        {
            var card = Ui("Card" + i, place.CardPanel.transform, typeof(Animator));
            var face = Ui("Face", card.transform).transform;
            Image("BigIcon", face);
            var amount = Ui("Reward", face).transform;
            Text("Amount", amount);
            Image("SmallIcon", amount);
            return card;
        }).ToArray();
        place.BackButtonObj = Window("BackButton", panel.transform);
        place.ChestSprite = chests;
        // The opened sprites are named after the closed ones with "_opened", in the same index
        // order.
        place.OpenedChestSprite = Enumerable.Range(0, 5).Select(i => Sprite("chest" + i + "_opened")).ToArray();
        // Index 0 is coins and 1 gems, in both the big and the small sprites.
        place.BigSpriteReward = new[] { Sprite("coins"), Sprite("gems") };
        place.SmallSpriteReward = new[] { Sprite("coin"), Sprite("gem") };
        // The chained assignments give Case_Manager and MissionManager the very same flying chest,
        // panel and manager objects.
        cases.ChestObj = missions.ChestObj = flyingChest;
        cases.OpenedChestPanel = missions.ChestOpenPanel = panel;
        cases.PlaceManager = missions.PlaceManager = place;
        // The tap index picks a chest from AllChest; anything outside 0 to 4 gives null.
        Button("Case_Manager.SelectedChest", v => new[] { cases.AllChest.ElementAtOrDefault((int)v[0]) });
        Button("PlaceOfChestManager.OpenChest", place.ChestPanel);
        Button("PlaceOfChestManager.OpenCard", v => new[] { place.Cards.ElementAtOrDefault((int)v[0]) });
        Button("PlaceOfChestManager.BackButton", place.BackButtonObj);

        // Loading a round.
        var loading = Window("LoadingWindow", canvas, typeof(Animator));
        main.LoadingAnim = loading.GetComponent<Animator>();
        main.TitleLoading = Text("TitleLoading", loading.transform);
        main.LoadingBar = Image("LoadingBar", loading.transform);
        // The loading bar starts empty.
        main.LoadingBar.fillAmount = 0;

        // The daily reward: 7 day cells; the timed chest's video offer and reward.
        days.RewardWindow = Window("DayRewardWindow", canvas, typeof(Animator));
        var dayCells = Ui("Days", days.RewardWindow.transform).transform;
        // Seven day cells with children Title 0, Icon 1, Amount 2, Glow 3 and Take 4. Only the
        // Take objects are collected.
        var take = Enumerable.Range(0, 7).Select(i =>
        {
            var cell = Image("Day" + i, dayCells).transform;
            Ui("Title", cell);
            Ui("Icon", cell);
            Ui("Amount", cell);
            Window("Glow", cell);
            return Window("Take", cell);
        }).ToArray();
        // The seven Take objects stand for the GetReward button, in day order.
        Button("DayliReward.GetReward", take);
        days.RewardedVideoWindow = Window("RewardedVideoWindow", canvas, typeof(Animator));
        days.RewardedWindow = Window("RewardedWindow", canvas, typeof(Animator));
        Button("DayliReward.GetRewarded", days.RewardedWindow);
        // Two particle systems on the canvas, indices 0 and 1.
        days.Particles = Enumerable.Range(0, 2).Select(i => Obj("RewardParticle" + i, canvas, typeof(ParticleSystem)).GetComponent<ParticleSystem>()).ToArray();

        // The logo, then the check-internet window, over everything; the black fade panel.
        main.StartLogoWindow = Ui("StartLogoWindow", canvas);
        // The check-internet window is made after the logo.
        main.CheckInternetWindow = Window("CheckInternetWindow", canvas, typeof(CheckInternetWindow));
        main.BlackPanel = Ui("BlackPanel", canvas, typeof(Animator)).GetComponent<Animator>();
        // Main keeps the DayliReward component made at the start of Build.
        main.dayManager = days;
    }
}

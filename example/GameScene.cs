// The scene "Game" (a round), built in code with the objects its scripts reach: the 4x4 levels
// A1..D4 (column A left, row 1 on top) with their floors, edges, doors, houses and loot points, the
// player, the bot prefab, the weapons, ammo and bullets, the camera with the map, and the HUD.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

/// <summary>
/// Build is the only entry point; every other method returns objects, or the small holders Parts
/// and Hud, whose fields Build then copies into the scripts' public fields.
/// </summary>
static class GameScene
{
    /// <summary>
    /// Each value is used both as a GameObject.layer and, shifted, as a layer mask: WeaponLayer 8
    /// becomes 1 &lt;&lt; 8 = 256, GroundLayer 512 and AmmoLayer 1024.
    /// </summary>
    public const int WeaponLayer = 8, GroundLayer = 9, AmmoLayer = 10;
    /// <summary>
    /// Edges and walls stand at local x -20 and +20 in every level. The floor's box is centred at
    /// FloorTop - 0.5 with height 1, so its top face lies exactly at FloorTop, -2.
    /// </summary>
    public const float EdgeX = 20, FloorTop = -2;
    /// <summary>
    /// The four loot point x positions in each level, set under the floor's Loot parent.
    /// </summary>
    public static readonly float[] LootX = { -16, -6, 7, 16 };
    /// <summary>
    /// Up doors stand at x -10 and down doors at x +10, so the two never overlap. The house door is
    /// at x 4 inside a level, and the way out at x -7 inside its house.
    /// </summary>
    public const float DoorUpX = -10, DoorDownX = 10, HouseX = 4, HouseExitX = -7;
    /// <summary>
    /// Sprite names for the round's flags, loaded into GameManager.AllFlags in this order;
    /// MainScene keeps its own list with the same names.
    /// </summary>
    public static readonly string[] Flags = { "us", "gb", "de", "fr", "ru", "br", "jp" };
    /// <summary>
    /// Column letters joined to row numbers 1 to 4 name the levels and the map boxes, e.g. column
    /// index 1 and row 3 give "B3".
    /// </summary>
    static readonly string[] Columns = { "A", "B", "C", "D" };
    /// <summary>
    /// The order matters. worldWeapons follows it, and the HUD weapon cases follow it from index 1,
    /// after "Hands".
    /// </summary>
    static readonly string[] WeaponNames = { "Bat", "Pistol", "Shotgun", "Ak47", "Sniper" };
    /// <summary>
    /// Each name is both a loot object's name and the sprite handed to player.ammoSprite, so index
    /// i means the same item in both arrays.
    /// </summary>
    static readonly string[] AmmoNames = { "pistol ammo", "shotgun ammo", "AK47 ammo", "sniper ammo", "Armor", "Kit" };
    /// <summary>
    /// Each name becomes a holder of ten inactive skin variants and a key in Parts.skins. Build and
    /// BuildBot look the keys up by these exact strings, so renaming one here throws
    /// KeyNotFoundException there.
    /// </summary>
    static readonly string[] SkinParts = { "Head", "Body", "Right hand", "Right handm", "Left hand", "Left handm",
        "Right leg", "Right legm", "Left leg", "Left legm" };

    /// <summary>
    /// The order of steps matters. The bullets, blood and world weapons are made once and given to
    /// both the player and the bot. The map is built before the player exists, so its Player field
    /// is filled near the end. The houses list is filled by BuildLevels before GameManager receives
    /// it.
    /// </summary>
    public static void Build()
    {
        // The bot, bullets, blood, loot templates and the pickup popup hang under this holder
        // rather than in any level.
        var prefabs = SceneKit.PrefabHolder("Prefabs");

        // The camera follows the player; the map is a canvas in the camera's space (5 world units
        // for 540 pixels), so a tap's ScreenToWorldPoint falls on the map's zone boxes. MapManager is
        // made before GameManager: Start runs in that order, and GameManager.Start calls RePosMap.
        var cameraManager = SceneKit.Obj("CameraManager", null, typeof(CameraManager)).GetComponent<CameraManager>();
        // The camera is a child of the CameraManager object, so moving that object carries the
        // camera and everything parented to it: the map, the path arrows and every house.
        var cam = SceneKit.Obj("MainCamera", cameraManager.transform, typeof(Camera));
        // The MainCamera tag is what Unity's Camera.main looks up.
        cam.tag = "MainCamera";
        SceneKit.Animator(cam);
        var mapManager = BuildMap(cam.transform, out var pathManager);
        // The arrows go to GameManager.ArrowsPath in the order left, right, target.
        var arrows = new[] { "ArrowLeft", "ArrowRight", "ArrowTarget" }.Select(n => SceneKit.Window(n, cam.transform)).ToArray();

        // The HUD is built before the player, because PlayerController takes many of its widgets.
        // Only the pickup popup is passed the prefabs holder.
        var hud = BuildHud(prefabs);

        // The player, tagged Player, under a parent that a house entry moves.
        var holder = SceneKit.Obj("PlayerHolder");
        // Only the plain bullet is returned; the shotgun bullet comes out through the out
        // parameter and already points at the plain one.
        var bullet = BuildBullet(prefabs, out var bulletShotgun);
        var blood = SceneKit.Obj("Blood", prefabs, typeof(ParticleSystem));
        var extraBlood = SceneKit.Obj("Extra blood", prefabs, typeof(ParticleSystem));
        // One list of world weapons is shared by the player, the bot and GameManager.Loots, so all
        // three refer to the same objects.
        var worldWeapons = WeaponNames.Select(n => WorldWeapon(n, prefabs)).ToList();
        var ammo = AmmoNames.Select(n => Loot(n, prefabs)).ToList();

        // Hand damage is 15 and bat damage 30. Because isPlayer is true, every gun in the player's
        // hands starts with 0 spare ammo; the bot's guns get stock.
        var p = Character("Player", holder.transform, "Player", true, 15, 30);
        var player = p.root.AddComponent<PlayerController>();
        player.Health = 100;
        player.MaxMoveSpeed = 4.5f;
        // The five held weapons, in WeaponNames order: Bat, Pistol, Shotgun, Ak47, Sniper.
        player.Weapons = p.weapons.ToArray();
        // Two equip slots, both empty at start.
        player.WeaponsEqipid = new GameObject[2];
        player.Armors = new[] { p.armor };
        // A new List holding the same five weapon objects as the Weapons array, not copies of
        // them.
        player.WeaponsCase = p.weapons.ToList();
        player.PrefabWeapons = worldWeapons;
        player.Bags = p.bags;
        player.Bullet = bullet;
        player.BulletShotgun = bulletShotgun;
        player.Body = p.body;
        player.PhisicsBody = p.ragdoll;
        player.DragButton = hud.dragButton;
        player.PlayerName = p.name;
        player.FlagImage = p.flag;
        player.ParticleBlood = blood;
        player.ParticleExtraBlood = extraBlood;
        player.DamagePanel = hud.damagePanel;
        player.TriggerWeapon = p.triggerWeapon;
        // Weapon layer 8 gives the mask 256.
        player.WatsIsWeapon = 1 << WeaponLayer;
        player.TriggerGround = p.triggerGround;
        // Ground layer 9 gives 512, the layer every Floor is put on.
        player.WatsIsGround = 1 << GroundLayer;
        // Ammo layer 10 gives 1024, the layer Loot objects use.
        player.WatsIsAmmo = 1 << AmmoLayer;
        player.HitCollider = p.hit;
        player.HitWeaponCollider = p.hitWeapon;
        // The bag sprites, in the order empty-ish, half and full.
        player.BagSprites = new[] { "bag low", "bag half", "bag full" }.Select(SceneKit.Sprite).ToArray();
        player.BagImage = hud.bagImage;
        player.ArmorText = hud.armorText;
        player.UIEqipAmmoObj = hud.ammoPopup;
        player.WeaponsCasesUI = hud.weaponCases;
        player.HealthText = hud.healthText;
        player.CanvasTransform = p.canvas;
        player.ButtonHealth = hud.healthButton;
        player.KitCountText = hud.kitCountText;
        player.PanelHealth = hud.panelHealth;
        player.PanelHealthText = hud.panelHealthText;
        player.FlagMainUI = hud.flag;
        player.TextMainUI = hud.nickname;
        // Indexed like AmmoNames: 0 pistol ammo through 3 sniper ammo, 4 Armor, 5 Kit.
        player.ammoSprite = AmmoNames.Select(SceneKit.Sprite).ToArray();
        player.ReloadPanel = p.reloadPanel;
        player.ButtonsChangeWeapon = hud.changeWeapon;
        player.HeadSkin = p.skins["Head"]; player.BodySkin = p.skins["Body"];
        player.RightHandSkin = p.skins["Right hand"]; player.RightHandmSkin = p.skins["Right handm"];
        player.LeftHandSkin = p.skins["Left hand"]; player.LeftHandmSkin = p.skins["Left handm"];
        player.RightLegSkin = p.skins["Right leg"]; player.RightLegmSkin = p.skins["Right legm"];
        player.LeftLegSkin = p.skins["Left leg"]; player.LeftLegmSkin = p.skins["Left legm"];
        player.EyesObj = p.eyes;
        // Only the player's held weapons get their controller linked here. The bot's
        // WeaponManagers keep pController unset.
        foreach (var w in p.weapons) w.GetComponent<WeaponManager>().pController = player;

        // The bot reuses the same bullet, blood and world weapon objects that the player was
        // given.
        var bot = BuildBot(prefabs, bullet, bulletShotgun, blood, extraBlood, worldWeapons);

        // The round: levels, houses, loot, flags, HUD and windows.
        var houses = new List<GameObject>();
        // Levels and houses come back in the same column-major order, A1 to A4 then B1 to B4 and
        // so on. The index is c * 4 + (r - 1), and level i owns house i.
        var levels = BuildLevels(cam.transform, houses);
        var gm = SceneKit.Obj("GameManager", null, typeof(GameManager)).GetComponent<GameManager>();
        // The player count the round starts with.
        gm.GeneralCountPlayers = 30;
        gm.CountWave = 1;
        gm.AllLevels = levels;
        gm.AllHouses = houses;
        // Loots holds the six ammo items at indices 0 to 5, then the five world weapons at 6 to
        // 10.
        gm.Loots = ammo.Concat(worldWeapons).ToArray();
        gm.AllFlags = Flags.Select(SceneKit.Sprite).ToList();
        gm.BotObj = bot;
        gm.BlackPanel = hud.blackPanel;
        gm.BluePanel = hud.bluePanel;
        gm.CountKillsText = hud.countKills;
        gm.InputPlayer = hud.inputPlayer;
        gm.AllButtonsUi = hud.buttons;
        gm.TravelButton = hud.travelButton;
        gm.TravelButtonHouse = hud.travelHouseButton;
        gm.ArrowsPath = arrows;
        gm.UiTimer = hud.timer;
        gm.GeneralCountPlayersText = hud.countPlayers;
        gm.DeadInfoObj = hud.deadInfo;
        gm.GameOverWindow = hud.gameOver;
        gm.SettingWindows = hud.settings;
        gm.Nickname = hud.overNickname;
        gm.Title = hud.overTitle;
        gm.CountKillsGameOver = hud.overKills;
        gm.NumberTop = hud.overTop;
        gm.RewardCoin = hud.overCoins;
        gm.VideoRewardedButton = hud.videoButton;

        // The buttons the scripts show and hide, for the host's taps.
        SceneKit.Buttons.Clear();
        // Each registration names a script method and the objects that stand for its button, for
        // the host's taps.
        SceneKit.Button("PlayerController.EquipObjButton", hud.dragButton);
        SceneKit.Button("PlayerController.HealthButton", hud.healthButton);
        // The tap argument v[0] must be a boxed int. ElementAtOrDefault gives the first or second
        // weapon button for 0 or 1, and null for any other index rather than throwing.
        SceneKit.Button("PlayerController.ChangeWeapon", v => new[] { hud.changeWeapon.ElementAtOrDefault((int)v[0]) });
        SceneKit.Button("GameManager.TravelButtonDown", hud.travelButton);
        SceneKit.Button("GameManager.TravelHouseButtonDown", hud.travelHouseButton);
        // Only the argument "Reward" maps to an object, the video button; any other string yields
        // null.
        SceneKit.Button("GameManager.Buttons", v => (string)v[0] == "Reward" ? new[] { hud.videoButton } : null);

        // Set only now, because BuildMap ran before the player's Character existed.
        mapManager.Player = p.root.transform;
        mapManager.GrayPanel = hud.grayPanel;
        mapManager.Compas = hud.compas;

        // The ad runner gets fixed identifier strings for the app, the banner and the
        // interstitial.
        var admob = SceneKit.Obj("Admob", null, typeof(Admob_Runner)).GetComponent<Admob_Runner>();
        admob.AppId = "game-app";
        admob._bannerId = "game-banner";
        admob._interstitialId = "game-interstitial";
        SceneKit.Obj("Purchaser", null, typeof(CompleteProject.Purchaser));
        SceneKit.Obj("MainADSManage", null, typeof(MainADSManage)); // pays the round's rewarded video
    }

    // ---- Characters -------------------------------------------------------------------------

    sealed class Parts
    {
        /// <summary>
        /// Parts only carries what Character builds to the controller setup in Build and BuildBot;
        /// nothing reads it afterwards.
        /// </summary>
        public GameObject root, body, ragdoll, armor, eyes;
        public List<GameObject> weapons = new List<GameObject>();
        public Transform[] bags;
        /// <summary>
        /// Keyed by the SkinParts names, each value an array of ten skin objects.
        /// </summary>
        public Dictionary<string, GameObject[]> skins = new Dictionary<string, GameObject[]>();
        public Transform canvas, triggerGround, triggerWeapon;
        public GameObject reloadPanel;
        public Text name;
        public Image flag;
        public Collider2D hit, hitWeapon;
    }

    /// <summary>A stickman: body with skins and weapons, ragdoll, name canvas, hit colliders and probes.</summary>
    static Parts Character(string name, Transform parent, string tag, bool isPlayer, int handDamage, int batDamage)
    {
        // The root carries physics and the main collider. Scripts later find the tag and
        // components on this object.
        var c = new Parts { root = SceneKit.Obj(name, parent, typeof(Rigidbody2D), typeof(CapsuleCollider2D)) };
        c.root.tag = tag;
        var rb = c.root.GetComponent<Rigidbody2D>();
        rb.mass = 2;
        rb.gravityScale = 2;
        var capsule = c.root.GetComponent<CapsuleCollider2D>();
        // The capsule spans local y from -0.12 - 1.38 = -1.5 up to -0.12 + 1.38 = 1.26. Its bottom
        // therefore meets TriggerGround at -1.5.
        capsule.offset = new Vector2(0, -0.12f);
        capsule.size = new Vector2(0.5f, 2.76f);
        // The shoot and hit clips call ShootEffect on this object.
        SceneKit.Animator(c.root, ("pistol Shoot", "ShootEffect"), ("pistol Shoot run", "ShootEffect"),
            ("avtomat Shoot", "ShootEffect"), ("avtomat Shoot run", "ShootEffect"), ("Hit", "ShootEffect"), ("Hit weapon", "ShootEffect"));
        // This one Animator is passed to every held weapon, so all of them drive the character's
        // clips.
        var anim = c.root.GetComponent<Animator>();

        c.body = SceneKit.Obj("Body", c.root.transform);
        foreach (var part in SkinParts)
        {
            var partHolder = SceneKit.Obj(part, c.body.transform);
            // Ten variants per part, all inactive and named "skin 0" to "skin 9", so a skin is
            // picked by index.
            c.skins[part] = Enumerable.Range(0, 10).Select(i => Inactive(SceneKit.Obj("skin " + i, partHolder.transform))).ToArray();
        }
        c.eyes = SceneKit.Obj("Eyes", c.body.transform);
        // Armor starts hidden.
        c.armor = Inactive(SceneKit.Obj("Armor", c.body.transform));
        var hand = SceneKit.Obj("Hand", c.body.transform);
        hand.transform.localPosition = new Vector3(0, 0.2f);
        // The arguments after the layer are: weapon type, damage range, shot delay, magazine size,
        // automatic, reload time and spare ammo. The bat is type 0 with no damage range, so
        // HeldWeapon gives it no flash or Firepos.
        c.weapons.Add(HeldWeapon("Bat", hand.transform, anim, isPlayer, 0, null, 0, 0, false, 0, 0));
        // The pistol is the only type 1. It fires at most every 0.3 s, holds 8 rounds and reloads
        // in 1.5 s. It carries 60 spare rounds on a bot and none on the player.
        c.weapons.Add(HeldWeapon("Pistol", hand.transform, anim, isPlayer, 1, new[] { 15, 25 }, 0.3f, 8, false, 1.5f, isPlayer ? 0 : 60));
        c.weapons.Add(HeldWeapon("Shotgun", hand.transform, anim, isPlayer, 2, new[] { 10, 16 }, 0.8f, 5, false, 2, isPlayer ? 0 : 30));
        // The Ak47 is the only automatic weapon and has the shortest delay, 0.12 s, with a
        // 30-round magazine.
        c.weapons.Add(HeldWeapon("Ak47", hand.transform, anim, isPlayer, 2, new[] { 12, 18 }, 0.12f, 30, true, 2, isPlayer ? 0 : 90));
        // The sniper does the most damage, 60 to 80, but has the longest delay, 1.2 s, and reload,
        // 2.5 s.
        c.weapons.Add(HeldWeapon("Sniper", hand.transform, anim, isPlayer, 2, new[] { 60, 80 }, 1.2f, 5, false, 2.5f, isPlayer ? 0 : 20));
        // There is one bag per weapon type: the Bat for type 0, the Pistol for type 1, and
        // Shotgun, Ak47 and Sniper for type 2. Each holds inactive copies named after its weapons.
        // BuildBot reads bags[0], [1] and [2] in this order.
        c.bags = new[] { ("Bag handle", new[] { "Bat" }), ("Bag pistol", new[] { "Pistol" }), ("Bag machinegun", new[] { "Shotgun", "Ak47", "Sniper" }) }
            .Select(b =>
            {
                var bag = SceneKit.Obj(b.Item1, c.body.transform);
                foreach (var w in b.Item2) Inactive(SceneKit.Obj(w, bag.transform));
                return bag.transform;
            }).ToArray();

        // The ragdoll: every child has a collider and a body; the torso takes the death push.
        c.ragdoll = Inactive(SceneKit.Obj("Ragdoll", c.root.transform, typeof(DeadScript)));
        // Each part is parented under the ragdoll with its own box and body, so the parts fall
        // separately once the ragdoll is active.
        Rigidbody2D Part(string n, Vector2 pos, Vector2 size, float mass)
        {
            var g = SceneKit.Obj(n, c.ragdoll.transform, typeof(Rigidbody2D), typeof(BoxCollider2D));
            g.transform.localPosition = pos;
            g.GetComponent<BoxCollider2D>().size = size;
            var body = g.GetComponent<Rigidbody2D>();
            body.mass = mass;
            return body;
        }
        var dead = c.ragdoll.GetComponent<DeadScript>();
        // The torso weighs 10 against 2 for the head and for each leg, 16 in all.
        dead.rBody = Part("Torso", new Vector2(0, 0), new Vector2(0.5f, 1), 10);
        Part("Head", new Vector2(0, 0.8f), new Vector2(0.4f, 0.4f), 2);
        // Only the torso and the two legs, left then right, are handed to DeadScript; the head
        // keeps no reference.
        dead.Legs = new[] { Part("Left leg", new Vector2(-0.15f, -0.9f), new Vector2(0.15f, 0.8f), 2),
            Part("Right leg", new Vector2(0.15f, -0.9f), new Vector2(0.15f, 0.8f), 2) };

        // The name canvas over the head; its child 1 is the reload panel.
        var canvas = SceneKit.Ui("Canvas", c.root.transform);
        // The canvas sits 1.8 units above the root and is scaled by 0.05, so a 20-pixel UI element
        // spans one world unit.
        canvas.transform.localPosition = new Vector3(0, 1.8f);
        canvas.transform.localScale = new Vector3(0.05f, 0.05f, 1);
        c.canvas = canvas.transform;
        // Info is made first and so becomes child 0, ahead of the reload panel.
        var info = SceneKit.Ui("Info", canvas.transform);
        c.name = SceneKit.Text("Name", info.transform);
        c.flag = SceneKit.Image("Flag", info.transform);
        c.reloadPanel = SceneKit.Window("Reload", canvas.transform);
        var circle = SceneKit.Image("Circle", c.reloadPanel.transform);
        // The reload countdown text starts at "0".
        SceneKit.Text("Time", SceneKit.Ui("Center", circle.transform).transform, "0");

        // Hit colliders in front of the hands (a character with localScale.x 1 faces left), enabled
        // only for a swing.
        Collider2D Hit(string n, float x, float width, int damage)
        {
            // The hit boxes are children of the root, so flipping the root's scale also flips
            // which side they strike.
            var g = SceneKit.Obj(n, c.root.transform, typeof(BoxCollider2D), typeof(HitManager));
            var box = g.GetComponent<BoxCollider2D>();
            // With the box at (x, 0), the hand box at offset -0.5 and width 1 covers x from -1 to
            // 0. The bat box at -0.7 and width 1.4 covers -1.4 to 0.
            box.offset = new Vector2(x, 0);
            box.size = new Vector2(width, 1.2f);
            box.isTrigger = true;
            // The box starts disabled; it only takes effect when a swing enables it.
            box.enabled = false;
            g.GetComponent<HitManager>().Damage = damage;
            g.GetComponent<HitManager>().isPlayer = isPlayer;
            return box;
        }
        // The bare-hand hit uses handDamage, 15 for both characters.
        c.hit = Hit("HitCollider", -0.5f, 1, handDamage);
        // The wider bat hit uses batDamage, 30 for both characters.
        c.hitWeapon = Hit("HitWeaponCollider", -0.7f, 1.4f, batDamage);
        // The ground probe sits at -1.5, the capsule's bottom edge.
        c.triggerGround = SceneKit.Obj("TriggerGround", c.root.transform).transform;
        c.triggerGround.localPosition = new Vector3(0, -1.5f);
        c.triggerWeapon = SceneKit.Obj("TriggerWeapon", c.root.transform).transform;
        // The weapon probe sits 0.3 above the ground probe, at -1.2.
        c.triggerWeapon.localPosition = new Vector3(0, -1.2f);
        return c;
    }

    /// <summary>A weapon in the hand: inactive until taken, the muzzle flash as child 0, Firepos past the capsule.</summary>
    static GameObject HeldWeapon(string name, Transform hand, Animator anim, bool isPlayer, int type, int[] damage,
        float delay, int magazine, bool automatic, float reload, int ammo)
    {
        // Each held weapon starts inactive, with its own AudioSource.
        var g = Inactive(SceneKit.Obj(name, hand, typeof(WeaponManager), typeof(AudioSource)));
        var w = g.GetComponent<WeaponManager>();
        w.WeaponType = type;
        w.Damage = damage;
        w.ShootDelay = delay;
        w.MaxAmmoCase = magazine;
        // The magazine starts full: AmmoCaseCount equals MaxAmmoCase, e.g. 8 of 8 for the pistol.
        w.AmmoCaseCount = magazine;
        w.isAvtomatic = automatic;
        w.ReloadDelay = reload;
        // Spare rounds outside the magazine, 0 for every player weapon.
        w.AmmoCount = ammo;
        // Every held weapon is marked equipped at start, the bat included.
        w.isEqipid = true;
        w.isPlayerWeapon = isPlayer;
        w.anim = anim;
        // Only guns, types 1 and 2, get a flash and a Firepos. The bat leaves Firepos unset.
        if (type != 0)
        {
            // The flash is made first, so it is child 0, and it starts fully transparent (alpha
            // 0).
            SceneKit.Obj("Flash", g.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
            w.Firepos = SceneKit.Obj("Firepos", g.transform).transform;
            // Firepos sits 1.2 units toward the facing side, -x, and 0.1 up from the weapon's
            // origin.
            w.Firepos.localPosition = new Vector3(-1.2f, 0.1f);
        }
        return g;
    }

    /// <summary>
    /// The bot is built like the player but with EnemyController. It stays a template under
    /// prefabs, since its root is what GameManager.BotObj receives.
    /// </summary>
    static GameObject BuildBot(Transform prefabs, GameObject bullet, GameObject bulletShotgun, GameObject blood,
        GameObject extraBlood, List<GameObject> worldWeapons)
    {
        // Tagged Enemy, not Player. With isPlayer false its guns carry spare ammo: Pistol 60,
        // Shotgun 30, Ak47 90, Sniper 20.
        var p = Character("Bot", prefabs, "Enemy", false, 15, 30);
        var bot = p.root.AddComponent<EnemyController>();
        bot.Health = 100;
        // The bot's top speed is 4, a little below the player's 4.5.
        bot.MaxMoveSpeed = 4;
        bot.Body = p.body;
        bot.PhisicsBody = p.ragdoll;
        bot.ArmorsObj = new[] { p.armor };
        bot.ParticleBlood = blood;
        bot.ParticleExtraBlood = extraBlood;
        bot.HitCollider = p.hit;
        bot.HitWeaponCollider = p.hitWeapon;
        bot.Bullet = bullet;
        bot.BulletShotgun = bulletShotgun;
        bot.CanvasTransform = p.canvas;
        bot.PlayerName = p.name;
        bot.FlagImage = p.flag;
        // AllWeapons lists all five held weapons. Weapons starts as three empty slots, one for
        // each bag.
        bot.AllWeapons = p.weapons.ToList();
        bot.PrefabWeapons = worldWeapons;
        bot.Weapons = new GameObject[3];
        // These follow Character's bag order: handle for the Bat, pistol for the Pistol, machine
        // gun for the three type-2 guns.
        bot.BagHandle = p.bags[0];
        bot.BagPistol = p.bags[1];
        bot.BagMashinegun = p.bags[2];
        bot.TriggerWeapon = p.triggerWeapon;
        // The bot gets only the weapon mask, 256; no ground or ammo mask is set for it.
        bot.WatsIsWeapon = 1 << WeaponLayer;
        bot.HeadSkin = p.skins["Head"]; bot.BodySkin = p.skins["Body"];
        bot.RightHandSkin = p.skins["Right hand"]; bot.RightHandmSkin = p.skins["Right handm"];
        bot.LeftHandSkin = p.skins["Left hand"]; bot.LeftHandmSkin = p.skins["Left handm"];
        bot.RightLegSkin = p.skins["Right leg"]; bot.RightLegmSkin = p.skins["Right legm"];
        bot.LeftLegSkin = p.skins["Left leg"]; bot.LeftLegmSkin = p.skins["Left legm"];
        bot.EyesObj = p.eyes;
        return p.root;
    }

    // ---- Loot and bullets -----------------------------------------------------------------------

    /// <summary>A weapon lying in the world: layer 8, falls until it touches a Floor, carries its ammo.</summary>
    static GameObject WorldWeapon(string name, Transform prefabs)
    {
        // The world weapon shares WeaponManager with the held weapons. Its trigger box is 1 by
        // 0.3.
        var g = SceneKit.Obj(name, prefabs, typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(WeaponManager));
        g.layer = WeaponLayer;
        var box = g.GetComponent<BoxCollider2D>();
        box.size = new Vector2(1, 0.3f);
        box.isTrigger = true;
        var w = g.GetComponent<WeaponManager>();
        // This matches the types HeldWeapon gets: Bat 0, Pistol 1, and 2 for every other name.
        w.WeaponType = name == "Bat" ? 0 : name == "Pistol" ? 1 : 2;
        // The ammo a pickup carries: Pistol 30, Shotgun 15, Ak47 60, Sniper 10. The Bat, or any
        // name not listed, carries 0.
        w.AmmoCount = name == "Pistol" ? 30 : name == "Shotgun" ? 15 : name == "Ak47" ? 60 : name == "Sniper" ? 10 : 0;
        return g;
    }

    /// <summary>Ammo, armor or a kit: taken on contact by the player's feet.</summary>
    static GameObject Loot(string name, Transform prefabs)
    {
        // Loot has no Rigidbody2D, only a 0.5-by-0.5 trigger, so it stays wherever it is placed.
        var g = SceneKit.Obj(name, prefabs, typeof(BoxCollider2D));
        g.layer = AmmoLayer;
        var box = g.GetComponent<BoxCollider2D>();
        box.size = new Vector2(0.5f, 0.5f);
        box.isTrigger = true;
        return g;
    }

    static GameObject BuildBullet(Transform prefabs, out GameObject bulletShotgun)
    {
        // A kinematic body is not pulled by gravity and moves only as scripts set it. Its trigger
        // box is 0.6 by 0.15.
        var bullet = SceneKit.Obj("Bullet", prefabs, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(BulletManager));
        bullet.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        var box = bullet.GetComponent<BoxCollider2D>();
        box.size = new Vector2(0.6f, 0.15f);
        box.isTrigger = true;
        // The shotgun bullet has no collider of its own; it only holds a reference to the plain
        // bullet.
        bulletShotgun = SceneKit.Obj("Bullet shotgun", prefabs, typeof(Bullet_Shotgun));
        bulletShotgun.GetComponent<Bullet_Shotgun>().Bullet = bullet;
        return bullet;
    }

    // ---- Levels and houses ----------------------------------------------------------------------

    /// <summary>
    /// Sixteen levels, inactive until chosen. Children: 0 the floor (its last child holds the loot
    /// points), 1 the left edge, 2 the right edge (a TravelTrigger to the level beside it, collider
    /// offset -1 or +1, or a wall), then doors (offset 0) to the levels above and below, and the
    /// house's door (tagged "Travel house trigger", named by the house's index in AllHouses). A
    /// trigger named after a neighbour has the spawn point for arrivals from it as child 0. Each
    /// level's house hangs under the camera, as it fills the screen while the camera stands still:
    /// child 0 its floor, child 1 the loot parent (scaled 1/30, as SpawnLoot scales house loot by 30),
    /// then the way out, named after the level.
    /// </summary>
    static List<GameObject> BuildLevels(Transform cam, List<GameObject> houses)
    {
        // All sixteen levels hang under one Levels root.
        var root = SceneKit.Obj("Levels");
        var levels = new List<GameObject>();
        // Column-major order: the outer loop is columns A to D and the inner loop rows 1 to 4.
        // BuildMap loops in the same order.
        for (int c = 0; c < 4; c++)
            for (int r = 1; r <= 4; r++)
            {
                string name = Columns[c] + r;
                var level = Inactive(SceneKit.Obj(name, root.transform));
                // The floor is 100 wide, reaching well past the edges at x -20 and +20.
                var floor = Floor(level.transform, 100);
                var loot = SceneKit.Obj("Loot", floor.transform);
                // Each level gets four loot points at LootX. They sit 0.75 above the floor's
                // centre, which lies 0.5 below FloorTop.
                foreach (float x in LootX) SceneKit.Obj("Loot point", loot.transform).transform.localPosition = new Vector3(x, 0.75f);

                // The left edge is centred at -20 - 1 = -21 and spans -22 to -20. Its spawn child
                // at +3 puts arrivals at -17, inside the level. In B3 it is named "A3". In column
                // A a wall stands in the same place.
                if (c > 0) Trigger(Columns[c - 1] + r, level.transform, -EdgeX, -1, 2, 10, 3);
                else Wall(level.transform, -EdgeX, -1);
                // The right edge mirrors the left: it spans 20 to 22 and spawns arrivals at 17. In
                // column D a wall closes it instead.
                if (c < 3) Trigger(Columns[c + 1] + r, level.transform, EdgeX, 1, 2, 10, -3);
                else Wall(level.transform, EdgeX, 1);
                // Row 1 is the top row, so the door to r - 1 leads up. Row 1 has no up door and
                // row 4 no down door, e.g. A1 gets only the down door, "A2".
                if (r > 1) Trigger(Columns[c] + (r - 1), level.transform, DoorUpX, 0, 4, 4, 0);
                if (r < 4) Trigger(Columns[c] + (r + 1), level.transform, DoorDownX, 0, 4, 4, 0);
                // houses.Count is read before this level's house is added, so the name equals the
                // house's future index, e.g. "0" for A1 and "15" for D4. The door has no spawn
                // child.
                Trigger(houses.Count.ToString(), level.transform, HouseX, 0, 4, 4, null).tag = "Travel house trigger";

                // The house is made inactive.
                var house = Inactive(SceneKit.Obj("house", cam));
                // The house floor is 40 wide against 100 in a level.
                Floor(house.transform, 40);
                var houseLoot = SceneKit.Obj("Loot", house.transform);
                // The house loot parent sits at (3, -1.75), a quarter unit above the house floor's
                // top.
                houseLoot.transform.localPosition = new Vector3(3, FloorTop + 0.25f);
                houseLoot.transform.localScale = new Vector3(1 / 30f, 1 / 30f, 1);
                // The way out is named after its level, e.g. "B3", so the name leads back to the
                // level that owns the house. It has no spawn child.
                Trigger(name, house.transform, HouseExitX, 0, 6, 4, null);
                // The house and the level are added in the same step, so their list indices always
                // match.
                houses.Add(house);
                levels.Add(level);
            }
        return levels;
    }

    static GameObject Floor(Transform parent, float width)
    {
        // The Floor tag and the ground layer are what identify a floor.
        var floor = SceneKit.Obj("Floor", parent, typeof(BoxCollider2D));
        floor.tag = "Floor";
        floor.layer = GroundLayer;
        // The floor is centred at -2.5; with a height of 1 its top is at FloorTop, -2.
        floor.transform.localPosition = new Vector3(0, FloorTop - 0.5f);
        floor.GetComponent<BoxCollider2D>().size = new Vector2(width, 1);
        return floor;
    }

    /// <summary>
    /// The trigger's name is the destination, a level name or a house index. spawnX null creates no
    /// Spawn child, so such a trigger has no child 0.
    /// </summary>
    static GameObject Trigger(string name, Transform level, float x, float offset, float width, float height, float? spawnX)
    {
        var g = SceneKit.Obj(name, level, typeof(BoxCollider2D), typeof(TravelTrigger));
        g.transform.localPosition = new Vector3(x, 0);
        var box = g.GetComponent<BoxCollider2D>();
        box.offset = new Vector2(offset, 0);
        box.size = new Vector2(width, height);
        box.isTrigger = true;
        // The spawn point sits at spawnX relative to the trigger, not the level.
        if (spawnX != null) SceneKit.Obj("Spawn", g.transform).transform.localPosition = new Vector3(spawnX.Value, 0);
        return g;
    }

    /// <summary>
    /// A wall uses the same place and offset as an edge trigger, but its box is solid, with
    /// isTrigger left unset, and it has no TravelTrigger.
    /// </summary>
    static void Wall(Transform level, float x, float offset)
    {
        var g = SceneKit.Obj("Wall", level, typeof(BoxCollider2D));
        g.transform.localPosition = new Vector3(x, 0);
        var box = g.GetComponent<BoxCollider2D>();
        box.offset = new Vector2(offset, 0);
        // The wall is 2 by 10, the same size as an edge trigger.
        box.size = new Vector2(2, 10);
    }

    // ---- Map --------------------------------------------------------------------------------

    /// <summary>
    /// MapManager's canvas: child 0 the minimap whose child 0 (a Mask) holds the Map while closed.
    /// The Map carries PathManager and the 16 zone boxes (A left, 1 on top; 171 pixels apart), each
    /// with its dots (left to right) as child 0, and the player and target markers and path line.
    /// </summary>
    static MapManager BuildMap(Transform cam, out PathManager pathManager)
    {
        // The map canvas is parented to the camera, so it moves with the camera. MapManager sits
        // on the canvas itself.
        var canvas = SceneKit.Ui("MapCanvas", cam, typeof(MapManager));
        // 5/540 ≈ 0.00926 units per pixel, so 540 canvas pixels span 5 world units.
        canvas.transform.localScale = new Vector3(5 / 540f, 5 / 540f, 1);
        var mapManager = canvas.GetComponent<MapManager>();
        var minimap = SceneKit.Ui("Minimap", canvas.transform);
        var mask = SceneKit.Ui("Mask", minimap.transform, typeof(Mask));
        var map = SceneKit.Ui("Map", mask.transform, typeof(PathManager));
        // The whole map is drawn at 0.7 of its size inside the mask.
        map.transform.localScale = new Vector3(0.7f, 0.7f, 1);
        pathManager = map.GetComponent<PathManager>();
        // The list is filled in the loop below in A1, A2 … D4 order, the same as
        // GameManager.AllLevels.
        pathManager.ContainerBox = new List<GameObject>();

        // xs is indexed by column and ys by row - 1, so A1 sits at (-256, 256), the top-left, and
        // D4 at (256, -256).
        float[] xs = { -256, -85, 85, 256 }, ys = { 256, 85, -85, -256 };
        var boxes = new Dictionary<string, GameObject>();
        for (int c = 0; c < 4; c++)
            for (int r = 1; r <= 4; r++)
            {
                // The box's name, e.g. "C2", is also its key in the boxes dictionary.
                var box = SceneKit.Ui(Columns[c] + r, map.transform, typeof(Image), typeof(NeighborManager));
                SceneKit.Animator(box);
                box.transform.localPosition = new Vector3(xs[c], ys[r - 1]);
                ((RectTransform)box.transform).sizeDelta = new Vector2(171, 171);
                var dots = SceneKit.Ui("Dots", box.transform);
                // The five dots sit at x -68, -34, 0, 34 and 68, inside the box's half-width of
                // 85.5.
                for (int i = 0; i < 5; i++) SceneKit.Ui("Dot", dots.transform).transform.localPosition = new Vector3(-68 + 34 * i, 0);
                boxes[box.name] = box;
                pathManager.ContainerBox.Add(box);
            }
        // Neighbours are linked in a second pass, once every box exists, so the dictionary lookups
        // always find their keys.
        for (int c = 0; c < 4; c++)
            for (int r = 1; r <= 4; r++)
            {
                var neighbours = new List<GameObject>();
                // Neighbours are listed left, right, up, down. A corner such as A1 gets 2 (B1,
                // A2), an edge box 3 and an inner box 4.
                if (c > 0) neighbours.Add(boxes[Columns[c - 1] + r]);
                if (c < 3) neighbours.Add(boxes[Columns[c + 1] + r]);
                if (r > 1) neighbours.Add(boxes[Columns[c] + (r - 1)]);
                if (r < 4) neighbours.Add(boxes[Columns[c] + (r + 1)]);
                boxes[Columns[c] + r].GetComponent<NeighborManager>().Neighbor = neighbours;
            }

        var playerPoint = SceneKit.Ui("PlayerPoint", map.transform);
        var imagePlayer = SceneKit.Image("ImagePlayer", map.transform);
        var imageTarget = SceneKit.Image("ImageTarget", map.transform);
        // The target marker starts hidden.
        imageTarget.gameObject.SetActive(false);
        var line = SceneKit.Window("Line", map.transform, typeof(LineRenderer)).GetComponent<LineRenderer>();
        var dotsPath = SceneKit.Ui("DotsPath", map.transform);
        var target = SceneKit.Window("Target", map.transform);

        mapManager.Map = map.transform;
        mapManager.playerPoint = playerPoint.transform;
        // Index 0 is the open-line material and index 1 the closed one.
        mapManager.materialFromLine = new[] { new Material { name = "line open" }, new Material { name = "line closed" } };
        mapManager.Line = line;
        mapManager.ImagePlayer = imagePlayer.transform;
        mapManager.ImageTarget = imageTarget.transform;
        mapManager.SpriteDeadPlayer = SceneKit.Sprite("dead player");
        mapManager.MaskComponent = mask.GetComponent<Mask>();
        // MapManager and PathManager share this same LineRenderer.
        pathManager.Line = line;
        pathManager.Player = playerPoint.transform;
        pathManager.DorCurrentPath = dotsPath.transform;
        pathManager.Target = target;
        return mapManager;
    }

    // ---- HUD --------------------------------------------------------------------------------

    sealed class Hud
    {
        /// <summary>
        /// The Hud holder carries the widgets from BuildHud to Build, which hands them to
        /// PlayerController, GameManager and MapManager.
        /// </summary>
        public GameObject inputPlayer, buttons, dragButton, healthButton, travelButton, travelHouseButton, panelHealth,
            deadInfo, gameOver, settings, videoButton, ammoPopup;
        public GameObject[] changeWeapon, weaponCases;
        public Text kitCountText, panelHealthText, nickname, healthText, armorText, countKills, countPlayers, timer,
            overNickname, overTitle, overKills, overTop, overCoins;
        public Image flag, bagImage, bluePanel;
        public Animator damagePanel, blackPanel, grayPanel;
        public Transform compas;
    }

    /// <summary>The screen-space HUD (positions in pixels of a 1920x1080 screen).</summary>
    static Hud BuildHud(Transform prefabs)
    {
        var h = new Hud();
        // The HUD canvas has no parent, so it is a root object.
        var hud = SceneKit.Ui("HUD", null);

        h.inputPlayer = SceneKit.Ui("InputPlayer", hud.transform);
        // The joysticks mirror each other across the 1920-pixel width: 300 from the left and 1920
        // - 300 = 1620 from the left, both 250 up.
        Joystick("MoveJoystick", h.inputPlayer.transform, new Vector2(300, 250), false);
        Joystick("AttackJoystick", h.inputPlayer.transform, new Vector2(1620, 250), true);

        h.buttons = SceneKit.Ui("Buttons", hud.transform);
        h.dragButton = SceneKit.Window("EquipButton", h.buttons.transform);
        h.healthButton = SceneKit.Window("HealthButton", h.buttons.transform);
        h.kitCountText = SceneKit.Text("Kits", h.healthButton.transform);
        // Index 0 is made with Ui and index 1 with Window. The ChangeWeapon tap index selects from
        // this pair.
        h.changeWeapon = new[] { SceneKit.Ui("ChangeWeapon1", h.buttons.transform), SceneKit.Window("ChangeWeapon2", h.buttons.transform) };
        var travel = SceneKit.Ui("TravelButtons", h.buttons.transform);
        h.travelButton = SceneKit.Window("TravelButton", travel.transform);
        h.travelHouseButton = SceneKit.Window("TravelHouseButton", travel.transform);

        var info = SceneKit.Ui("PlayerInfo", hud.transform);
        h.flag = SceneKit.Image("Flag", info.transform);
        h.nickname = SceneKit.Text("Nickname", info.transform);
        h.healthText = SceneKit.Text("Health", hud.transform);
        h.armorText = SceneKit.Text("Armor", hud.transform);
        h.bagImage = SceneKit.Image("Bag", hud.transform);
        h.countKills = SceneKit.Text("Kills", hud.transform);
        h.countPlayers = SceneKit.Text("PlayersLeft", hud.transform);
        h.timer = SceneKit.Text("ZoneTimer", hud.transform);
        SceneKit.Animator(h.timer.gameObject);

        // Weapon cases, in the order hands, Bat, Pistol, Shotgun, Ak47, Sniper: child 1 shows the ammo.
        var cases = SceneKit.Ui("WeaponCases", hud.transform);
        // Six cases: index 0 for the bare hands, then 1 to 5 in WeaponNames order.
        h.weaponCases = new[] { "Hands" }.Concat(WeaponNames).Select((n, i) =>
        {
            var g = SceneKit.Ui("Case " + n, cases.transform, typeof(Image));
            SceneKit.Ui("Icon", g.transform);
            SceneKit.Text("Ammo", g.transform);
            // Only the hands case starts active; all weapon cases start inactive.
            return i == 0 ? g : Inactive(g);
        }).ToArray();

        // The healing panel starts inactive. Its Time text is reached through a Center child.
        h.panelHealth = Inactive(SceneKit.Image("HealPanel", hud.transform).gameObject);
        h.panelHealthText = SceneKit.Text("Time", SceneKit.Ui("Center", h.panelHealth.transform).transform);

        h.deadInfo = SceneKit.Window("DeadInfo", hud.transform);
        var deadPanel = SceneKit.Ui("Panel", h.deadInfo.transform);
        SceneKit.Image("Flag", deadPanel.transform);
        SceneKit.Text("Nickname", deadPanel.transform);

        var compas = SceneKit.Ui("Compas", hud.transform);
        ((RectTransform)compas.transform).sizeDelta = new Vector2(400, 20);
        // The compass is centred on the 1920-wide screen, 40 pixels below the top of 1080, in a
        // 400-by-20 strip.
        compas.transform.localPosition = new Vector3(960, 1040);
        SceneKit.Ui("Pointer", compas.transform);
        h.compas = compas.transform;

        h.bluePanel = SceneKit.Image("BluePanel", hud.transform);
        // The blue panel is tinted blue but starts fully transparent (alpha 0).
        h.bluePanel.color = new Color(0, 0.4f, 1, 0);
        // The damage, gray and black panels are kept as Animators, not as Images.
        h.damagePanel = SceneKit.Animator(SceneKit.Image("DamagePanel", hud.transform).gameObject);
        h.grayPanel = SceneKit.Animator(SceneKit.Image("GrayPanel", hud.transform).gameObject);
        h.blackPanel = SceneKit.Animator(SceneKit.Image("BlackPanel", hud.transform).gameObject);

        h.gameOver = SceneKit.Window("GameOverWindow", hud.transform);
        h.overNickname = SceneKit.Text("Nickname", h.gameOver.transform);
        h.overTitle = SceneKit.Text("Title", h.gameOver.transform);
        h.overKills = SceneKit.Text("Kills", h.gameOver.transform);
        h.overTop = SceneKit.Text("Top", h.gameOver.transform);
        h.overCoins = SceneKit.Text("RewardCoin", h.gameOver.transform);
        h.videoButton = SceneKit.Ui("VideoRewardedButton", h.gameOver.transform);

        h.settings = SceneKit.Window("SettingWindow", hud.transform);
        SceneKit.Animator(h.settings);

        // The popup a pickup shows under the HUD: child 0 its icon, child 1 its text.
        h.ammoPopup = SceneKit.Ui("Pickup", prefabs);
        // The icon is created first and the text second, giving the child order the pickup popup
        // needs.
        SceneKit.Image("Icon", h.ammoPopup.transform);
        SceneKit.Text("Text", h.ammoPopup.transform);
        return h;
    }

    static void Joystick(string name, Transform parent, Vector2 position, bool right)
    {
        // Each joystick is a 300-by-300 image with a Knob child.
        var g = SceneKit.Ui(name, parent, typeof(Image), typeof(VirtualJoystick));
        g.transform.localPosition = position;
        ((RectTransform)g.transform).sizeDelta = new Vector2(300, 300);
        // isRightJoystick is false for movement and true for attack.
        g.GetComponent<VirtualJoystick>().isRightJoystick = right;
        SceneKit.Image("Knob", g.transform);
    }

    /// <summary>
    /// Inactive returns the same object, so creating and hiding can be done in one expression.
    /// </summary>
    static GameObject Inactive(GameObject g)
    {
        g.SetActive(false);
        return g;
    }
}

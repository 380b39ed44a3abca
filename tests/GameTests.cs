// The scene "Game" (a round): one test for each job G1-G12 of shared/jobs.md, driven through the
// host's lines, then the rules those jobs rest on. Loot and levels are drawn at random: a test either
// holds for any draw or sets the loot before the round's first frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test builds a fresh round through StartRound and steps it with Run, Wait and Until; values
/// put in GlobalData before StartRound, or left there by an earlier round of the same test, reach
/// the next round.
/// </summary>
public class GameTests : GameTest
{
    /// <summary>
    /// Every use calls Find again rather than keeping a reference, so after a new StartRound or
    /// scene load these give the current round's objects.
    /// </summary>
    static GameManager Gm => Find<GameManager>();
    static PlayerController Pc => Find<PlayerController>();
    static Vector3 PlayerPos => Pc.transform.position;
    /// <summary>
    /// The Loots array as the round built it, saved before StartRound overwrites Loots, so Drop and
    /// G1 can still find every prefab by name.
    /// </summary>
    static GameObject[] originalLoots;

    /// <summary>A round as the host builds it; with loot, every loot point gets that item.</summary>
    static void StartRound(string loot = null)
    {
        GlobalData.Nickname = "Tester";
        // Both builders are registered because G11 moves from Game to Main and back again.
        SceneManager.AddSceneBuilder("Main", MainScene.Build);
        SceneManager.AddSceneBuilder("Game", GameScene.Build);
        SceneManager.LoadScene("Game");
        // Loots is read and replaced only after this first frame, and then half a second more runs
        // before the test continues.
        SceneManager.RunFrames(1);
        originalLoots = Gm.Loots;
        // Every entry becomes the first prefab with that name and the length is kept: five entries
        // with loot "Pistol" become five references to one Pistol prefab; a name that no prefab
        // has makes First throw.
        if (loot != null) Gm.Loots = Enumerable.Repeat(originalLoots.First(l => l.name == loot), originalLoots.Length).ToArray();
        Wait(0.5f);
    }

    static void Until(Func<bool> done, float seconds = 10)
    {
        // Each pass runs one frame counted as 0.02 s, so the default 10 s allows up to 500 frames;
        // the loop stops as soon as done is true, and the assert fails the test if it never became
        // true.
        for (int i = 0; i < seconds / 0.02f && !done(); i++) SceneManager.RunFrames(1);
        Assert.True(done());
    }

    /// <summary>Holds the move joystick to one side until done, then lets go.</summary>
    static void Walk(bool right, Func<bool> done, float seconds = 10)
    {
        // The press is 150 to the right or left of the 300, 250 point where the stick is released,
        // which tilts it that way.
        Run(right ? "down MoveJoystick 450 250" : "down MoveJoystick 150 250");
        Until(done, seconds);
        // Released even when done was already true, so the next step never starts with the stick
        // still held.
        Run("up MoveJoystick 300 250");
    }

    static void WalkTo(float x)
    {
        // The direction is fixed once; the stop uses >= or <=, so the player can end a little past
        // x.
        bool right = x > PlayerPos.x;
        Walk(right, () => right ? PlayerPos.x >= x : PlayerPos.x <= x);
    }

    /// <summary>Loot lying on the floor of the current level, as a loot point or a dead bot leaves it.</summary>
    static GameObject Drop(string name, float x)
    {
        var prefab = originalLoots.First(l => l.name == name);
        var g = UnityEngine.Object.Instantiate(prefab, new Vector3(x, GameScene.FloorTop + 0.25f), Quaternion.identity);
        g.name = name;
        // Parented to the level the player is in, so it lies in that level like the round's own
        // loot.
        g.transform.SetParent(Gm.LevelIsCurrent.transform);
        return g;
    }

    /// <summary>A bot of this round, placed beside the player.</summary>
    static EnemyController BotBeside(float dx, float health)
    {
        // As the later calls with 30 and 4 show, the last argument is how many bots to spawn; the
        // new bot is the last one in AllBots.
        Gm.SpawnBot(Gm.LevelIsCurrent.transform, 1);
        var bot = Gm.AllBots.Last().GetComponent<EnemyController>();
        // Same height as the player, dx to the right of it (a negative dx to the left).
        bot.transform.position = PlayerPos + new Vector3(dx, 0);
        bot.Health = health;
        return bot;
    }

    static WeaponManager Held(string name) => Pc.WeaponsCase.First(w => w.name == name).GetComponent<WeaponManager>();
    static string Text(string path) => Obj(path).GetComponent<Text>().text;
    /// <summary>
    /// For a level named "C3", Column is 2 and Row is 3; a first letter outside ABCD gives Column
    /// -1.
    /// </summary>
    static int Column => "ABCD".IndexOf(Gm.currentNameLevel[0]);
    static int Row => Gm.currentNameLevel[1] - '0';

    [Fact]
    public void G1_RoundStartPicksALevelSpawnsLootAndShowsTheHud()
    {
        StartRound();
        var gm = Gm;
        // Exactly one level is active, and currentNameLevel names that one.
        var level = Assert.Single(gm.AllLevels, l => l.activeSelf);
        Assert.Equal(level.name, gm.currentNameLevel);
        var names = originalLoots.Select(l => l.name).ToList();
        // Child 0 of child 0 of each level holds its loot points; each point must hold exactly one
        // object named after a loot prefab.
        foreach (var l in gm.AllLevels)
            foreach (Transform point in l.transform.GetChild(0).GetChild(0))
                Assert.Contains(Assert.Single(point.Cast<Transform>()).name, names);
        foreach (var house in gm.AllHouses)
        {
            // Child 1 of each house is its loot point, holding one loot placed exactly on it.
            var loot = Assert.Single(house.transform.GetChild(1).Cast<Transform>());
            Assert.Contains(loot.name, names);
            Assert.Equal(house.transform.GetChild(1).position, loot.position);
        }
        Assert.Equal("Tester", Text("Nickname"));
        Assert.Equal("Tester", Pc.PlayerName.text);
        Assert.Equal("us", Pc.FlagImage.sprite.name);
        // The count starts at 30, and after StartRound's half second the zone timer already reads
        // 1:59.
        Assert.Equal("30", Text("PlayersLeft"));
        Assert.Equal("1:59", Text("ZoneTimer"));
        // After one round start, mission 6 reads 1 both in GlobalData and in PlayerPrefs.
        Assert.Equal(1, GlobalData.MissionValue[6]);
        Assert.Equal(1, PlayerPrefs.GetInt("MissionValue6"));
    }

    [Fact]
    public void G2_JoysticksMoveAimAndAttackJumpSitAndTheCameraFollows()
    {
        StartRound();
        var rb = Pc.GetComponent<Rigidbody2D>();
        Run("down MoveJoystick 450 250");
        Wait(1);
        // Holding the stick fully right sets the speed to exactly 4.5, so one second later x is
        // between 4 and 5.
        Assert.Equal(4.5f, rb.velocity.x);
        Assert.InRange(PlayerPos.x, 4, 5);
        // Moving right turns localScale.x to -1.
        Assert.Equal(-1, Pc.transform.localScale.x);
        Assert.True(Camera.main.transform.position.x > 1);
        Run("up MoveJoystick 300 250");
        Wait(1);
        // Releasing the stick brings the body to a full stop within a second.
        Assert.Equal(Vector2.zero, rb.velocity);

        // The press is left of the 1620 point that every release uses: aiming left sets
        // localScale.x back to 1 and plays the Hit state.
        Run("down AttackJoystick 1470 250");
        Wait(0.1f);
        Assert.Equal(1, Pc.transform.localScale.x);
        Assert.Equal("Hit", Pc.GetComponent<Animator>().state);
        Run("up AttackJoystick 1620 250");

        // A jump lifts the player more than 1 unit within 0.3 s, and the fall brings it back to
        // the same height to 3 decimals.
        float ground = PlayerPos.y;
        Run("PlayerController.Jump");
        Wait(0.3f);
        Assert.True(PlayerPos.y > ground + 1);
        Wait(1);
        Assert.Equal(ground, PlayerPos.y, 3);

        Run("PlayerController.SitButton");
        Wait(0.1f);
        // Sitting shrinks the capsule from 2.76 to 1.77 high; moving makes the player stand again.
        Assert.Equal(1.77f, Pc.GetComponent<CapsuleCollider2D>().size.y);
        Run("down MoveJoystick 450 250");
        Wait(0.2f);
        Assert.Equal(2.76f, Pc.GetComponent<CapsuleCollider2D>().size.y);

        // Near the right border the camera stops at the border less half its view.
        Until(() => PlayerPos.x > 17);
        Run("up MoveJoystick 300 250");
        Wait(2);
        float edge = GameScene.EdgeX - Camera.main.aspect * Camera.main.orthographicSize;
        // After 2 s the camera may still be up to 0.3 short of that limit, but it may not pass it
        // by more than 0.01.
        Assert.InRange(Camera.main.transform.position.x, edge - 0.3f, edge + 0.01f);

        // At the map's edge the wall keeps the player on the floor inside the level.
        bool right = Column > 1;
        // From columns C and D the walk goes right to D, and from A and B it goes left to A, so
        // the nearer map edge is reached; for example, column 1 walks left to 0.
        Walk(right, () => Column == (right ? 3 : 0));
        // Placed near the edge at ground height so that the one-second push meets the wall; |x|
        // must end between 19.7 and 19.76 at the same height.
        Pc.transform.position = new Vector3(right ? 18 : -18, ground);
        Run(right ? "down MoveJoystick 450 250" : "down MoveJoystick 150 250");
        Wait(1);
        Assert.InRange(Math.Abs(PlayerPos.x), 19.7f, 19.76f);
        Assert.Equal(ground, PlayerPos.y, 3);
    }

    [Fact]
    public void G3_EmptyHandsTakeAWeaponAndAmmoArmorAndKitsAreCollectedOnContact()
    {
        StartRound("Pistol");
        // With nothing carried the bag shows "bag low"; taking the Pistol turns it to "bag half".
        Assert.Equal("bag low", Pc.BagImage.sprite.name);
        Walk(true, () => Pc.CurrentWeapon != null);
        Assert.Equal("Pistol", Pc.CurrentWeapon.name);
        Assert.Same(Pc.CurrentWeapon, Pc.WeaponsEqipid[0]);
        Assert.Equal(1, Pc.numberTypeWeapon);
        // A Pistol that has been picked up brings 30 rounds in reserve; the case shows 8 in the
        // magazine over those 30.
        Assert.Equal(30, Held("Pistol").AmmoCount);
        // The pistol that was taken, the one at LootX[2], no longer lies in the level.
        Assert.DoesNotContain(Gm.AllWeapons, w => w != null && w.activeInHierarchy && Math.Abs(w.transform.position.x - GameScene.LootX[2]) < 0.1f);
        Wait(0.1f);
        Assert.True(Obj("Case Pistol").activeSelf);
        Assert.Equal("8/30", Obj("Case Pistol").transform.GetChild(1).GetComponent<Text>().text);
        Assert.Equal("bag half", Pc.BagImage.sprite.name);

        Wait(1);
        // Ammo, armor and a kit lie 0.5 apart ahead of the player, and the walk stops 1.2 past the
        // first, so it passes over all three.
        float x = PlayerPos.x + 2;
        Drop("pistol ammo", x);
        Drop("Armor", x + 0.5f);
        Drop("Kit", x + 1);
        WalkTo(x + 1.2f);
        Wait(1);
        // One pistol ammo pack adds 30 rounds: 30 → 60.
        Assert.Equal(60, Held("Pistol").AmmoCount);
        Assert.Equal(100, Pc.Armor);
        Assert.Equal("100", Text("Armor"));
        Assert.True(Obj("Armor").activeSelf);
        Assert.True(Obj("HealthButton").activeSelf);
        Assert.Equal("1", Text("Kits"));
        Assert.Equal(1, GlobalData.MissionValue[7]);
        // One Pickup(Clone) appears on the HUD for each of the three items.
        Assert.Equal(3, Obj("HUD").transform.Cast<Transform>().Count(t => t.name == "Pickup(Clone)"));
    }

    [Fact]
    public void G4_HandsAndBulletsKillBotsAndKillsCount()
    {
        // Missions 0, 12 and 8 are selected so that their counters can be checked; the other two
        // entries are -1.
        GlobalData.SelectedActiveMission = new List<int> { 0, 12, 8, -1, -1 };
        StartRound("Pistol");
        // 0.8 to the right with 10 health; with empty hands, a single press right of the 1620
        // release point kills it.
        var bot = BotBeside(0.8f, 10);
        Run("down AttackJoystick 1770 250");
        Wait(0.1f);
        Run("up AttackJoystick 1620 250");
        // A dead bot is disabled and its PhisicsBody is shown; the kill counts, and the players
        // drop 30 → 29.
        Assert.False(bot.enabled);
        Assert.True(bot.PhisicsBody.activeSelf);
        Assert.Equal(1, Gm.CountKill);
        Assert.Equal(29, Gm.GeneralCountPlayers);
        Assert.Equal(1, GlobalData.MissionValue[12]);

        Walk(true, () => Pc.CurrentWeapon != null);
        Wait(1);
        // With the Pistol now held, one shot kills a bot 3 away and the magazine goes 8 → 7.
        bot = BotBeside(3, 10);
        Run("down AttackJoystick 1770 250");
        Wait(0.3f);
        Run("up AttackJoystick 1620 250");
        Assert.False(bot.enabled);
        Assert.Equal(7, Held("Pistol").AmmoCaseCount);
        Assert.Equal(2, Gm.CountKill);
        Wait(0.1f);
        Assert.Equal("2", Text("Kills"));
        Assert.Equal(2, GlobalData.MissionValue[0]);
        Assert.Equal(1, GlobalData.MissionValue[8]);
    }

    [Fact]
    public void G5_AKitHealsTo100After5_5SecondsUnlessThePlayerMoves()
    {
        StartRound("Kit");
        Pc.Health = 40;
        // No kit yet: the heal button is hidden, and a tap on it does nothing.
        Assert.Equal("the button for PlayerController.HealthButton can't be pressed now", Program.Run("PlayerController.HealthButton"));
        Wait(0.1f);
        Assert.False(Obj("HealPanel").activeSelf);
        // Walking to LootX[3] picks up the kit there, and the count reads 2.
        WalkTo(GameScene.LootX[3]);
        Assert.Equal("2", Text("Kits"));
        Wait(1);
        Run("PlayerController.HealthButton");
        Wait(1);
        Assert.True(Obj("HealPanel").activeSelf);
        // The heal takes 5.5 s: one second after the tap, the panel shows 4.5 left.
        Assert.Equal("4.5", Text("Time"));
        // A move of 0.1 s cancels the heal and hides the panel.
        Run("down MoveJoystick 150 250");
        Wait(0.1f);
        Run("up MoveJoystick 300 250");
        Assert.False(Obj("HealPanel").activeSelf);
        Wait(1);
        Run("PlayerController.HealthButton");
        // After the second tap, health is still 40 at 5 s and 100 at 5.6 s, and one kit is used: 2
        // → 1.
        Wait(5);
        Assert.Equal(40, Pc.Health);
        Wait(0.6f);
        Assert.Equal(100, Pc.Health);
        Assert.Equal("1", Text("Kits"));
        Assert.Equal(2, GlobalData.MissionValue[3]); // the two taps on the shown button
    }

    [Fact]
    public void G6_BotsComeWithTravelTakeWeaponsDieIntoRagdollsAndUnseenPlayersDie()
    {
        StartRound("Pistol");
        // With 4 players left, entering the next level brings exactly one bot, parented to that
        // level.
        Gm.GeneralCountPlayers = 4;
        string from = Gm.currentNameLevel;
        bool right = Column < 3;
        Walk(right, () => Gm.currentNameLevel != from);
        var bot = Assert.Single(Gm.AllBots).GetComponent<EnemyController>();
        Assert.Same(Gm.LevelIsCurrent.transform, bot.transform.parent);

        // Away from the player and near a pistol, a bot with empty hands or a bat takes the pistol, then turns on the player.
        bot.transform.position = new Vector3(right ? 5 : -4, PlayerPos.y);
        // Moved to x 5 or -4, the bot must hold the Pistol within 3 s.
        Until(() => bot.CurrentWeapon != null && bot.CurrentWeapon.name == "Pistol", 3);
        // A bot carries a non-empty name and a flag taken from AllFlags.
        Assert.NotEqual("", bot.PlayerName.text);
        Assert.Contains(bot.FlagImage.sprite, Gm.AllFlags);
        Assert.Equal("Pistol", bot.CurrentWeapon.name);
        Assert.Equal(1, bot.typeWeapon);
        Wait(0.1f);
        Assert.Same(Pc.gameObject, bot.Target);

        int weapons = Gm.AllWeapons.Count;
        // Damage of 500, called directly, kills the bot at once; this kill leaves CountKill at 0
        // while the players drop 4 → 3.
        bot.Damage(500, 1, bot.transform.position, false);
        Wait(0.1f);
        Assert.True(bot.PhisicsBody.activeSelf);
        Assert.False(bot.Body.activeSelf);
        Assert.Empty(Gm.AllBots);
        Assert.Equal(3, Gm.GeneralCountPlayers);
        Assert.Equal(0, Gm.CountKill);
        Assert.True(Obj("DeadInfo").activeSelf);
        Assert.Equal(bot.PlayerName.text, Obj("DeadInfo").transform.GetChild(0).GetChild(1).GetComponent<Text>().text);
        // Each weapon the bot held is added to AllWeapons, the Pistol last, under the current
        // level.
        Assert.Equal(weapons + bot.Weapons.Count(w => w != null), Gm.AllWeapons.Count);
        Assert.Equal("Pistol", Gm.AllWeapons.Last().name);
        Assert.Same(Gm.LevelIsCurrent.transform, Gm.AllWeapons.Last().transform.parent);

        // Fifteen seconds into the round an unseen player dies, with a line in the kill feed.
        Wait(3.5f);
        // The DeadInfo line for the bot is gone 3.6 s after its death.
        Assert.False(Obj("DeadInfo").activeSelf);
        Until(() => Gm.GeneralCountPlayers == 2, 15);
        Assert.True(Obj("DeadInfo").activeSelf);
    }

    [Fact]
    public void G7_ThePlayersDeathOpensTheGameOverWindow()
    {
        StartRound("Kit");
        // With 3 health and a bot of 100 health beside it, the player dies within 10 s.
        Pc.Health = 3;
        BotBeside(3, 100);
        Until(() => !Pc.enabled, 10);
        // The dead player becomes a ragdoll, its canvas hides and the players drop 30 → 29.
        Assert.True(Pc.PhisicsBody.activeSelf);
        Assert.False(Pc.CanvasTransform.gameObject.activeSelf);
        Assert.Equal(29, Gm.GeneralCountPlayers);
        // The game-over window opens 0.6 s after the death.
        Wait(0.6f);
        Assert.True(Obj("GameOverWindow").activeSelf);
        Assert.True(Gm.isPlayerDead);
        Assert.False(Obj("InputPlayer").activeSelf);
        Assert.Equal("Better luck next time", Text("Title"));
        Assert.Equal("#30", Text("Top"));
        Assert.Equal("Kills 0", Gm.CountKillsGameOver.text);
        // With 0 kills the coin reward lies between 0 and 9.
        Assert.InRange(GlobalData.Coin, 0, 9);
        Assert.Equal(GlobalData.Coin.ToString(), Text("RewardCoin"));
        // Below level 5 a round gives 1.2 experience: a level up, flagged for the menu.
        Assert.Equal(2, GlobalData.LevelPlayer);
        Assert.Equal(0.2f, GlobalData.ExpPlayer, 4);
        Assert.Equal(1, GlobalData.isReadyShowLevelUp);
        Assert.Equal(2, PlayerPrefs.GetInt("LevelPlayer"));
        // The map marks the player as dead.
        Assert.Equal("dead player", Find<MapManager>().ImagePlayer.GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void G8_AfterTheTimerTheFirstWaveOfZonesCloses()
    {
        StartRound();
        Assert.Equal("1:59", Text("ZoneTimer"));
        // Time runs ten times faster here, but Until's limits still count frames of 0.02 s each:
        // 125 s gives 6250 frames.
        Time.timeScale = 10;
        // The first wave closes these five boxes and no other.
        var closing = new[] { "B4", "C4", "D4", "D3", "D2" };
        var path = Find<PathManager>();
        Until(() => path.ContainerBox.Any(b => b.GetComponent<Animator>().GetBool("isClosed")), 125);
        // When the closing starts, the timer reads under a minute, 0:5 followed by a digit.
        Assert.StartsWith("0:5", Text("ZoneTimer"));
        foreach (var box in path.ContainerBox) Assert.Equal(closing.Contains(box.name), box.GetComponent<Animator>().GetBool("isClosed"));
        Assert.True(Obj("ZoneTimer").GetComponent<Animator>().GetBool("isClosed"));
        // The wave ends when CountWave reaches 2; nameClosedZone then holds exactly these five.
        Until(() => Gm.CountWave == 2, 61);
        Assert.Equal(closing.OrderBy(n => n), Gm.nameClosedZone.OrderBy(n => n));
        foreach (var box in path.ContainerBox.Where(b => closing.Contains(b.name)))
        {
            // Closed boxes turn opaque black, stop animating and drop out of every box's Neighbor
            // list.
            Assert.Equal(new Color(0, 0, 0, 1), box.GetComponent<Image>().color);
            Assert.False(box.GetComponent<Animator>().enabled);
        }
        Assert.DoesNotContain(path.ContainerBox.SelectMany(b => b.GetComponent<NeighborManager>().Neighbor), b => closing.Contains(b.name));
        Time.timeScale = 1;
        Wait(0.1f);
        // The blue tint has alpha 0.177 only when the player's level is one of the closed boxes.
        Assert.Equal(closing.Contains(Gm.currentNameLevel) ? 0.177f : 0, Gm.BluePanel.color.a);
    }

    [Fact]
    public void G9_EdgesDoorsAndHousesTakeThePlayerElsewhere()
    {
        StartRound();
        string first = Gm.currentNameLevel;
        bool right = Column < 3;
        // The next level in the walking direction, same row: walking right from "B2" leads to
        // "C2".
        string next = "ABCD"[Column + (right ? 1 : -1)] + first.Substring(1);
        Walk(right, () => Gm.currentNameLevel != first);
        Wait(0.1f);
        Assert.Equal(next, Gm.currentNameLevel);
        Assert.False(Gm.AllLevels.First(l => l.name == first).activeSelf);
        // The player arrives at x -17 after walking right and at 17 after walking left, to whole
        // units.
        Assert.Equal(right ? -17 : 17, PlayerPos.x, 0);
        // The new level brings between 1 and 4 bots.
        Assert.InRange(Gm.AllBots.Count, 1, 4);

        // A door up or down: the travel button shows while the player stands in it.
        bool up = Row > 1;
        // Row 1 can only go down and other rows go up: at "C2" the door leads to "C1".
        string door = next.Substring(0, 1) + (Row + (up ? -1 : 1));
        WalkTo(up ? GameScene.DoorUpX : GameScene.DoorDownX);
        Wait(0.5f);
        Assert.True(Obj("TravelButton").activeInHierarchy);
        Run("GameManager.TravelButtonDown");
        Wait(0.6f);
        Assert.Equal(door, Gm.currentNameLevel);
        // Going up arrives at the new level's down door, and going down at its up door.
        Assert.Equal(up ? GameScene.DoorDownX : GameScene.DoorUpX, PlayerPos.x, 0);

        // The house: in by its door, out by the trigger named after the level.
        WalkTo(GameScene.HouseX);
        Wait(1);
        Assert.True(Obj("TravelHouseButton").activeInHierarchy);
        // The x at the house door is kept to compare on the way out.
        float doorX = PlayerPos.x;
        Run("GameManager.TravelHouseButtonDown");
        Wait(0.6f);
        Assert.Equal("house", Gm.currentNameLevel);
        // Inside the house the camera manager is off; it is back on after leaving.
        Assert.False(Find<CameraManager>().enabled);
        Walk(false, () => Obj("TravelButton").activeInHierarchy);
        Run("GameManager.TravelButtonDown");
        Wait(0.6f);
        Assert.Equal(door, Gm.currentNameLevel);
        // Leaving returns to the door level at the house door's x, to one decimal.
        Assert.Equal(doorX, PlayerPos.x, 1);
        Assert.True(Find<CameraManager>().enabled);
    }

    [Fact]
    public void G10_ATapOnTheOpenMapBuildsAPathThatArrowsFollowAndArrivalClears()
    {
        StartRound();
        Run("MapManager.OpenMap");
        Wait(0.3f);
        var map = Find<MapManager>();
        // isOpenedMap is checked 0.3 s after opening, and the minimap is hidden by then.
        Assert.True(map.isOpenedMap);
        Assert.False(Obj("Minimap").activeSelf);
        bool right = Column < 3;
        string target = "ABCD"[Column + (right ? 1 : -1)] + Gm.currentNameLevel.Substring(1);
        var box = Obj(target).transform;
        // The tap lands on the target box at its local position offset from 960, 540: a box at
        // (-120, 80) is tapped at 840, 620.
        Run($"down Map {960 + (int)box.localPosition.x} {540 + (int)box.localPosition.y}");
        Run("PathManager.CreateTarget");
        var path = Find<PathManager>();
        // The path is the current box followed by the target, since the two levels lie side by
        // side.
        Assert.Equal(new[] { Gm.currentNameLevel, target }, path.CurBox.Select(b => b.name));
        Assert.True(map.ImageTarget.gameObject.activeSelf);
        Assert.True(map.Line.gameObject.activeSelf);
        Run("MapManager.CloseMap");
        Wait(0.3f);
        Assert.True(Obj("Minimap").activeSelf);
        // ArrowsPath[1] shows for a path to the right, and [0] for a path to the left.
        Assert.True(Gm.ArrowsPath[right ? 1 : 0].activeSelf);

        Walk(right, () => Gm.currentNameLevel == target);
        Wait(0.1f);
        // Arriving empties the path and hides the target mark and every arrow.
        Assert.Empty(path.CurBox);
        Assert.False(map.ImageTarget.gameObject.activeSelf);
        Assert.All(Gm.ArrowsPath, a => Assert.False(a.activeSelf));
    }

    [Fact]
    public void G11_SettingsCloseSlowMotionEndsReplayAndMain()
    {
        StartRound();
        // The window is first switched on through the host and then opened; Close plays its Close
        // state and hides it after 0.3 s.
        Run("SettingWindow.SetActive true");
        Run("GameManager.OpenSetting");
        Run("GameManager.Buttons Close setting");
        Assert.Equal("Close", Obj("SettingWindow").GetComponent<Animator>().state);
        Wait(0.3f);
        Assert.False(Obj("SettingWindow").activeSelf);

        // Slow motion sets the time scale to 0.45 and returns it to 1 within 2.5 s.
        Run("GameManager.SlowMotion 1");
        Assert.Equal(0.45f, Time.timeScale);
        Wait(2.5f);
        Assert.Equal(1, Time.timeScale);

        // Replay plays Close on the black panel, goes to Main after 0.6 s and from there back to
        // Game within 10 s, which counts as round 2.
        Run("GameManager.Buttons Replay");
        Assert.Equal("Close", Gm.BlackPanel.state);
        Wait(0.6f);
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
        Until(() => SceneManager.GetActiveScene().name == "Game", 10);
        Wait(0.1f);
        Assert.Equal(2, GlobalData.RoundCount);

        // Main goes to the menu and stays there: the scene is still Main a second later.
        Run("GameManager.Buttons Main");
        Wait(0.6f);
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
        Wait(1);
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void G12_BannerAndInterstitialFollowTheRoundUnlessNoAdsWasBought()
    {
        StartRound();
        // log holds the host's lines; the ad lines start with "Ads:".
        Assert.Contains("Ads: banner loaded and shown", log);
        Run("MapManager.OpenMap");
        // The banner hides while the map is open and shows again once it closes.
        Assert.Equal("Ads: banner hidden", log.Last(l => l.StartsWith("Ads:")));
        Run("MapManager.CloseMap");
        Assert.Equal("Ads: banner shown", log.Last(l => l.StartsWith("Ads:")));
        // Damage of 1000 kills the player, and an interstitial follows at game over.
        Pc.Damage(1000, 1, PlayerPos);
        Wait(0.6f);
        Assert.Contains("Ads: interstitial shown", log);

        StartRound();
        // Buying no_ads in a second round sets NoADSPurchaser and removes both kinds of ad.
        Find<CompleteProject.Purchaser>().ProcessPurchase(new UnityEngine.Purchasing.PurchaseEventArgs(StoreProduct("no_ads")));
        Assert.Equal(1, GlobalData.NoADSPurchaser);
        Assert.Contains("Ads: banner removed", log);
        Assert.Contains("Ads: interstitial removed", log);

        // Cleared so that only the third round's lines are checked: with no_ads bought, no banner
        // or interstitial line appears, even at game over.
        log.Clear();
        StartRound();
        Pc.Damage(1000, 1, PlayerPos);
        Wait(0.6f);
        Assert.True(Obj("GameOverWindow").activeSelf);
        Assert.DoesNotContain(log, l => l.StartsWith("Ads: banner") || l.StartsWith("Ads: interstitial"));
    }

    [Fact]
    public void BotsComeArmedEarlyTargetTheNearestInReachAndSwingABatOnlyUpClose()
    {
        StartRound("Kit");
        // Thirty bots at once include at least one holding a Bat and one holding a Pistol.
        Gm.SpawnBot(Gm.LevelIsCurrent.transform, 30);
        Wait(0.02f);
        var held = Gm.AllBots.Select(b => b.GetComponent<EnemyController>().CurrentWeapon).Where(w => w != null).Select(w => w.name).ToList();
        Assert.Contains("Bat", held);
        Assert.Contains("Pistol", held);

        StartRound("Kit");
        Gm.SpawnBot(Gm.LevelIsCurrent.transform, 4);
        var bots = Gm.AllBots.Select(b => b.GetComponent<EnemyController>()).ToArray();
        float[] xs = { 12, -15, 15, 18 }; // the first bot, one out of its reach, two in it
        for (int i = 0; i < 4; i++) bots[i].transform.position = new Vector3(xs[i], PlayerPos.y);
        Wait(0.04f);
        // bots[0] at 12 targets bots[2] at 15, which is 3 away, rather than bots[3] at 18, which
        // is 6 away, or bots[1] at -15.
        Assert.Same(bots[2].gameObject, bots[0].Target);

        StartRound("Kit");
        Drop("Pistol", PlayerPos.x);
        Wait(0.3f);
        // A Pistol at the player's feet is taken within 0.3 s, so numberTypeWeapon is 1.
        Assert.Equal(1, Pc.numberTypeWeapon);
        var bot = BotBeside(5, 100);
        Wait(0.02f);
        bot.typeWeapon = 0;
        bot.CurrentWeapon = bot.AllWeapons[0].GetComponent<WeaponManager>(); // a bat against a pistol
        Wait(0.1f);
        // At 5 away the bat bot does not swing at once; it swings only after closing to within
        // 0.8, and Until gives it 3 s for that.
        Assert.False(bot.isAttack);
        Until(() => bot.isAttack, 3);
        Assert.InRange(Vector2.Distance(bot.transform.position, PlayerPos), 0, 0.8f);
    }

    [Fact]
    public void ArmorTakesWholeHitsBeforeHealthAndDamageIsCutBelowLevel5()
    {
        StartRound();
        Pc.Armor = 100;
        Pc.Damage(25, 1, PlayerPos);
        // A hit of 25 costs armor only: 100 → 95, with health untouched.
        Assert.Equal(95, Pc.Armor);
        Assert.Equal(100, Pc.Health);
        // With 3 armor the whole hit of 25 is still taken by armor, which then reads 0.
        Pc.Armor = 3;
        Pc.Damage(25, 1, PlayerPos);
        Assert.Equal(100, Pc.Health);
        Wait(0.1f);
        Assert.Equal(0, Pc.Armor);
        Assert.Equal("0", Text("Armor"));
        // With no armor, a hit of 25 below level 5 costs 5 health, 100 → 95; at level 5 it costs
        // the full 25, 95 → 70.
        Pc.Damage(25, 1, PlayerPos);
        Assert.Equal(95, Pc.Health);
        GlobalData.LevelPlayer = 5;
        Pc.Damage(25, 1, PlayerPos);
        Assert.Equal(70, Pc.Health);
        Wait(0.1f);
        Assert.Equal("70", Text("Health"));
    }

    [Fact]
    public void TwoSlotsFillInTurnAndAThirdWeaponSwapsOutTheOneInHand()
    {
        StartRound("Pistol");
        Walk(true, () => Pc.CurrentWeapon != null);
        Assert.Equal("Pistol", Pc.WeaponsEqipid[0].name);
        Wait(1);
        Drop("Shotgun", PlayerPos.x);
        Wait(0.3f);
        // With one slot taken, a second weapon is not picked up by contact; EquipButton shows
        // instead.
        Assert.Null(Pc.WeaponsEqipid[1]);
        Assert.True(Obj("EquipButton").activeSelf);
        Run("PlayerController.EquipObjButton");
        Assert.Equal("Shotgun", Pc.CurrentWeapon.name);
        Assert.Same(Pc.CurrentWeapon, Pc.WeaponsEqipid[1]);
        Assert.False(Pc.WeaponsEqipid[0].activeSelf);
        Assert.True(Obj("Bag pistol").transform.GetChild(0).gameObject.activeSelf);
        Wait(0.1f);
        Assert.True(Obj("ChangeWeapon2").activeSelf);

        Drop("Ak47", PlayerPos.x);
        Wait(0.3f);
        Run("PlayerController.EquipObjButton");
        Assert.Equal("Ak47", Pc.CurrentWeapon.name);
        Assert.Same(Pc.CurrentWeapon, Pc.WeaponsEqipid[1]);
        // A third weapon replaces the one in hand, in slot 1: the Shotgun is dropped with its 15
        // reserve rounds, and the Ak47 brings 60.
        Assert.Equal(60, Held("Ak47").AmmoCount);
        Wait(0.1f);
        var dropped = Assert.Single(Gm.AllWeapons, w => w != null && w.name == "Shotgun");
        Assert.Equal(15, dropped.GetComponent<WeaponManager>().AmmoCount);
        Assert.False(Held("Shotgun").gameObject.activeSelf);

        // Switching to slot 0 hides the Ak47 in hand and shows it in the bag instead.
        Run("PlayerController.ChangeWeapon 0");
        Assert.Equal("Pistol", Pc.CurrentWeapon.name);
        Assert.Equal(1, Pc.numberTypeWeapon);
        Assert.False(Held("Ak47").gameObject.activeSelf);
        Assert.True(Obj("Bag machinegun").transform.Find("Ak47").gameObject.activeSelf);
    }

    [Fact]
    public void AmmoIsRefusedWhenTheBagIsFullAndKitsStopAtSix()
    {
        StartRound();
        // 140 pistol rounds and 30 shotgun rounds fill the bag.
        Held("Pistol").AmmoCount = 140;
        Held("Shotgun").AmmoCount = 30;
        Wait(0.1f);
        Assert.Equal("bag full", Pc.BagImage.sprite.name);
        var ammo = Drop("pistol ammo", PlayerPos.x);
        Wait(0.5f);
        // The pack stays on the floor and the reserve stays at 140; once the reserve is 100 the
        // pack is taken: 100 → 130.
        Assert.True(ammo);
        Assert.Equal(140, Held("Pistol").AmmoCount);
        Held("Pistol").AmmoCount = 100;
        Wait(0.5f);
        Assert.False(ammo);
        Assert.Equal(130, Held("Pistol").AmmoCount);

        // Of seven kits under the player, six are taken and one remains.
        var kits = Enumerable.Range(0, 7).Select(i => Drop("Kit", PlayerPos.x)).ToList();
        Wait(0.5f);
        Assert.Equal("6", Text("Kits"));
        Assert.Single(kits, k => k);
    }

    [Fact]
    public void AReloadFillsTheMagazineFromTheReserve()
    {
        StartRound("Pistol");
        Walk(true, () => Pc.CurrentWeapon != null);
        Wait(1);
        var pistol = Held("Pistol");
        void Shoot(int times)
        {
            // Each shot holds the stick right of the release point for 0.4 s, followed by 0.1 s
            // after release.
            for (int i = 0; i < times; i++)
            {
                Run("down AttackJoystick 1770 250");
                Wait(0.4f);
                Run("up AttackJoystick 1620 250");
                Wait(0.1f);
            }
        }
        Shoot(3);
        // Three shots: 8 → 5.
        Assert.Equal(5, pistol.AmmoCaseCount);
        Run("PlayerController.ReloadWeapon");
        Wait(0.5f);
        var panel = Pc.transform.Find("Canvas").GetChild(1);
        Assert.True(panel.gameObject.activeSelf);
        // 0.5 s into the reload, 1.0 is left, so a reload takes about 1.5 s.
        Assert.Equal("1.0", panel.GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text);
        Wait(1.1f);
        // Three rounds move from the reserve: the magazine goes 5 → 8 and the reserve 30 → 27.
        Assert.Equal(8, pistol.AmmoCaseCount);
        Assert.Equal(27, pistol.AmmoCount);
        Assert.False(panel.gameObject.activeSelf);
        Wait(0.1f);
        Assert.Equal("8/27", Obj("Case Pistol").transform.GetChild(1).GetComponent<Text>().text);

        // With 2 in reserve, three shots leave 5 in the magazine, and the reload adds the last 2:
        // 7 and 0.
        pistol.AmmoCount = 2;
        Shoot(3);
        Run("PlayerController.ReloadWeapon");
        Wait(1.6f);
        Assert.Equal(7, pistol.AmmoCaseCount);
        Assert.Equal(0, pistol.AmmoCount);

        pistol.AmmoCount = 10;
        Run("PlayerController.ReloadWeapon");
        Wait(0.5f);
        // A jump 0.5 s into a reload cancels it, and the magazine stays at 7.
        Run("PlayerController.Jump");
        Wait(1.5f);
        Assert.False(pistol.isReload);
        Assert.Equal(7, pistol.AmmoCaseCount);

        pistol.AmmoCount = 6; // less than a magazine, more than the one round missing
        Run("PlayerController.ReloadWeapon");
        Wait(1.6f);
        // Only the one missing round moves: 7 → 8 and 6 → 5.
        Assert.Equal(8, pistol.AmmoCaseCount);
        Assert.Equal(5, pistol.AmmoCount);
    }

    [Fact]
    public void StandingInAClosedZoneCostsHealthEverySecond()
    {
        StartRound();
        Assert.Equal(0, Gm.BluePanel.color.a);
        // A closed current level turns the tint to 0.177 and costs 1 health a second below level 5
        // (100 → 99) and 5 at level 5 (99 → 94).
        Gm.nameClosedZone.Add(Gm.currentNameLevel);
        Wait(0.1f);
        Assert.Equal(0.177f, Gm.BluePanel.color.a);
        Wait(1);
        Assert.Equal(99, Pc.Health);
        GlobalData.LevelPlayer = 5;
        Wait(1);
        Assert.Equal(94, Pc.Health);
        // With 5 health the player dies within 1.6 s and the game-over window opens.
        Pc.Health = 5;
        Wait(1.6f);
        Assert.True(Gm.isPlayerDead);
        Assert.True(Obj("GameOverWindow").activeSelf);
    }

    [Fact]
    public void TheGameOverRewardFollowsRankAndKills()
    {
        StartRound();
        // With 3 kills and one player left, the player still alive wins at #1 and gets 86 coins,
        // which are saved and counted as mission 5.
        Gm.CountKill = 3;
        Gm.GeneralCountPlayers = 1;
        Wait(0.6f);
        Assert.Equal("Winner winner stickman dinner!", Text("Title"));
        Assert.Equal("#1", Text("Top"));
        Assert.Equal(86, GlobalData.Coin);
        Assert.Equal("86", Text("RewardCoin"));
        Assert.Equal(86, PlayerPrefs.GetInt("Coin"));
        Assert.Equal(86, GlobalData.MissionValue[5]);
        Assert.Equal(1, GlobalData.MissionValue[4]);
        Assert.Equal(3, GlobalData.LeadboardKills);

        // GlobalData carries over from the first round: this round brings kills 3 → 5 and a second
        // 1.2 experience, level 2 → 3.
        StartRound();
        Gm.CountKill = 2;
        Gm.GeneralCountPlayers = 2;
        Pc.Damage(1000, 1, PlayerPos);
        Wait(0.6f);
        Assert.Equal("You were in the TOP 10!", Text("Title"));
        Assert.Equal("#2", Text("Top"));
        // Paid once, though the count then drops to the one left.
        Assert.InRange(GlobalData.Coin - 86, 4, 13);
        Assert.Equal(5, GlobalData.LeadboardKills);
        Assert.Equal(3, GlobalData.LevelPlayer);
    }

    [Fact]
    public void FromLevel5ExperienceGrowsWithKillsAndALevelUpIsFlagged()
    {
        GlobalData.LevelPlayer = 5;
        // From level 5, a round with ten kills adds 0.2: 0.5 → 0.7, with no level up.
        GlobalData.ExpPlayer = 0.5f;
        StartRound();
        Gm.CountKill = 10;
        Pc.Damage(1000, 1, PlayerPos);
        Wait(0.6f);
        Assert.Equal(5, GlobalData.LevelPlayer);
        Assert.Equal(0.7f, GlobalData.ExpPlayer, 4);
        Assert.Equal(0, GlobalData.isReadyShowLevelUp);

        // With no kills the round adds 0.1: 0.95 → 1.05, which means level 6 with 0.05 left,
        // flagged and saved.
        GlobalData.ExpPlayer = 0.95f;
        StartRound();
        Pc.Damage(1000, 1, PlayerPos);
        Wait(0.6f);
        Assert.Equal(6, GlobalData.LevelPlayer);
        Assert.Equal(0.05f, GlobalData.ExpPlayer, 4);
        Assert.Equal(1, GlobalData.isReadyShowLevelUp);
        Assert.Equal(6, PlayerPrefs.GetInt("LevelPlayer"));
        Assert.Equal(0.05f, PlayerPrefs.GetFloat("ExpPlayer"), 4);
        Assert.Equal(1, PlayerPrefs.GetInt("isReadyShowLevelUp"));
    }

    [Fact]
    public void TheRewardedVideoDoublesTheCoinsOnce()
    {
        StartRound();
        Gm.CountKill = 4;
        Pc.Damage(1000, 1, PlayerPos);
        Wait(0.6f);
        int reward = int.Parse(Text("RewardCoin")), coins = GlobalData.Coin;
        // With 4 kills the reward lies from 8 to 17; with 0 and 2 kills the other tests accept 0
        // to 9 and 4 to 13.
        Assert.InRange(reward, 8, 17);
        // The video pays the reward a second time, so the coins grow by 2 × reward and the shown
        // reward doubles.
        Run("GameManager.Buttons Reward");
        Wait(0.1f);
        Assert.Equal(coins + 2 * reward, GlobalData.Coin);
        Assert.Equal((2 * reward).ToString(), Text("RewardCoin"));
        Assert.False(Obj("VideoRewardedButton").activeSelf);
        // The button is hidden now, so a second tap is refused and the coins stay as they are.
        Assert.Equal("the button for GameManager.Buttons can't be pressed now", Program.Run("GameManager.Buttons Reward"));
        Wait(0.1f);
        Assert.Equal(coins + 2 * reward, GlobalData.Coin);
        Assert.Equal(coins + 2 * reward, PlayerPrefs.GetInt("Coin"));
    }
}

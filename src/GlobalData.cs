/*
 * Keeps the game's shared state in static fields that any script reads and writes without an
 * instance, starting from the defaults below. Several flags are ints where 1 means set, and
 * isFirstStart and NoADSPurchaser are compared with 1 elsewhere.
 */
using System.Collections.Generic;

public static class GlobalData
{
    public static int SessionCount;
    public static int RoundCount;
    public static string RoundNumber;
    public static bool isFirstGame = true;
    public static bool isLoading;
    public static int isFirstStart = 1;
    public static string Nickname = string.Empty;
    public static string nameFlag = "us";
    public static int LevelPlayer = 1;
    public static float ExpPlayer;
    public static int Coin;
    public static int Diamond;
    public static int AvatarNumber;
    public static int SelectedSkin = -1;
    public static int NoADSPurchaser;
    public static int LeadboardKills;
    public static int isReadyShowLevelUp;
    public static int CountDayliStars;
    public static int CountWeekStars;
    public static int isGetMission;

    /// <summary>
    /// The array lengths fix the counts: 7 avatars, 10 skins, 5 chests and 14 missions. An index
    /// past them throws IndexOutOfRangeException.
    /// </summary>
    public static int[] isOpenedAvatars = new int[7];
    public static int[] isOpenedSkins = new int[10];
    public static int[] ChestCount = new int[5];
    public static int[] isOpenedChest = new int[5];
    public static int[] MissionValue = new int[14];
    public static int[] isCompliteMission = new int[14];
    public static List<int> SelectedActiveMission = new List<int> { -1, -1, -1, -1, -1 };
}

/*
 * Runs two reward systems: a seven-day login calendar counted from a saved start date, and a
 * repeating chest timer whose stage, target time and waiting flag persist in PlayerPrefs. Awake
 * loads the timer state, and Start rebuilds the day count and target time. Update drives the
 * calendar highlights and the timer state machine while their windows are open. UI buttons call
 * the public methods, which grant items through GlobalData, save them and log Firebase Analytics
 * events.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Firebase.Analytics;
public class DayliReward : MonoBehaviour
{
    public ParticleSystem[] Particles;
    public GameObject RewardWindow,ButtonEffect;
    /// <summary>
    /// Holds the day, month and year of the calendar start, in that order.
    /// </summary>
    public int[] savedDate = new int[3];
    private System.DateTime currentDate;
    private int countDay;
    /// <summary>
    /// One flag per calendar day, set to 1 once that day is claimed.
    /// </summary>
    public int[] OpenedDays = new int[7];
    [Header("RewardedChest")]
    public GameObject MainWindow;
    public GameObject RewardedVideoWindow, RewardedWindow;
    public Animator RewardAnim;
    private int rewardCount = 1;
    public Text TimeText;
    private System.DateTime newRewardedTime;
    /// <summary>
    /// Holds the target hour, minute, second and day of the month of the chest timer.
    /// </summary>
    private int[] savedTime = new int[4];
    private int countHour, countMinute, countSecond;
    private int countReward;
    /// <summary>
    /// Stays 1 while a target time is scheduled; 0 means the next Update schedules one.
    /// </summary>
    private int isAddTime;
    /// <summary>
    /// Set to 1 once the timer has elapsed and the chest waits to be claimed.
    /// </summary>
    private int isWaitRewarded;
    private bool isReadyOpenChest;
    void Awake()
    {
        LoadData();
    }
    void Start()
    {
        if(GlobalData.isFirstStart == 1)
        {
            SaveDate();
        }
        currentDate = new System.DateTime(savedDate[2], savedDate[1], savedDate[0]);
        // Counts whole days since the start date; a start on the 1st and now on the 4th at any
        // hour give 3.
        countDay = System.DateTime.Now.Subtract(currentDate).Days;
        if (isAddTime == 1)
        {
          
          // Year and month come from the current date; only the day of the month is saved.
          newRewardedTime = new System.DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month,savedTime[3],savedTime[0],savedTime[1],savedTime[2]);
         }
        if(isWaitRewarded == 1)
        {
            // Restores the ready animation for a chest earned in an earlier session.
            RewardAnim.Play("Complite");
        }
    }
    private void SaveDate()
    {
        savedDate[0] = System.DateTime.Now.Day;
        PlayerPrefs.SetInt("Day", savedDate[0]);
        savedDate[1] = System.DateTime.Now.Month;
        PlayerPrefs.SetInt("Month", savedDate[1]);
        savedDate[2] = System.DateTime.Now.Year;
        PlayerPrefs.SetInt("Year", savedDate[2]);
    }
    void Update()
    {
        if (RewardWindow.activeSelf)
        {
            DaysManager();
            // The button effect stays hidden while the calendar is open and is re-enabled by
            // CloseRewardWindow.
            if (ButtonEffect.activeSelf)
            {
                ButtonEffect.SetActive(false);
            }
        }
        RewardedManager();
    }
    private void DaysManager()
    {
        // Slots are children of the window's first child, and OpenedDays needs an entry for each
        // slot.
        for(int i = 0; i < RewardWindow.transform.GetChild(0).childCount; i++)
        {
            // Today's unclaimed slot turns white with children 3 and 4 shown. Claimed slots turn
            // grey with those children hidden, and other slots are left as they are.
            if(i == countDay && OpenedDays[countDay] == 0)
            {
                
                RewardWindow.transform.GetChild(0).GetChild(i).GetComponent<Image>().color = Color.white;
                RewardWindow.transform.GetChild(0).GetChild(i).GetChild(3).gameObject.SetActive(true);
                RewardWindow.transform.GetChild(0).GetChild(i).GetChild(4).gameObject.SetActive(true);
            }
            else if (OpenedDays[i] == 1)
            {
                RewardWindow.transform.GetChild(0).GetChild(i).GetComponent<Image>().color = Color.gray;
                RewardWindow.transform.GetChild(0).GetChild(i).GetChild(3).gameObject.SetActive(false);
                RewardWindow.transform.GetChild(0).GetChild(i).GetChild(4).gameObject.SetActive(false);
            }
        }
    }
    public void ShowReward()
    {
        // After the seventh day the calendar no longer opens.
        if(countDay > 6)
        {
            return;
        }
        // A missed previous day restarts the calendar. With countDay 3 and day 2 unclaimed, the
        // start date becomes today and no window opens.
        if(countDay != 0 && OpenedDays[countDay-1] == 0)
        {
            SaveDate();
            return;
        }else if(OpenedDays[countDay] == 0)
        {
            RewardWindow.SetActive(true);
           
        }
    }
    public void GetReward()
    {
        OpenedDays[countDay] = 1;
        PlayerPrefs.SetInt("OpenedDays" + countDay, 1);
        // Grants by day: 0 gives one type-0 chest, 1 gives two, 2 gives 350 coins, 3 a type-2
        // chest, 4 gives 10 diamonds, 5 a type-4 chest, and 6 unlocks skin 8.
        switch (countDay)
        {
            case 0:
                GlobalData.ChestCount[0] += 1;
                PlayerPrefs.SetInt("ChestCount" + 0, GlobalData.ChestCount[0]);
                break;
            case 1:
                GlobalData.ChestCount[0] += 2;
                PlayerPrefs.SetInt("ChestCount" + 0, GlobalData.ChestCount[0]);
                break;
            case 2:
                GlobalData.Coin += 350;
                PlayerPrefs.SetInt("Coin", GlobalData.Coin);
                break;
            case 3:
                GlobalData.ChestCount[2] += 1;
                PlayerPrefs.SetInt("ChestCount" + 2, GlobalData.ChestCount[2]);
                break;
            case 4:
                GlobalData.Diamond += 10;
                PlayerPrefs.SetInt("Diamond", GlobalData.Diamond);
                break;
            case 5:
                GlobalData.ChestCount[4] += 1;
                PlayerPrefs.SetInt("ChestCount" + 4, GlobalData.ChestCount[4]);
                break;
            case 6:
                GlobalData.isOpenedSkins[8] = 1;
                PlayerPrefs.SetInt("isOpenedSkins8", 1);
                break;

        }
        StartCoroutine(CloseRewardWindow());

    }
    IEnumerator CloseRewardWindow()
    {
        yield return new WaitForSeconds(0.5f);
        RewardWindow.GetComponent<Animator>().Play("Close");
        yield return new WaitForSeconds(0.3f);
        RewardWindow.SetActive(false);
        ButtonEffect.SetActive(true);
    }
    private void RewardedManager()
    {
        if (MainWindow.activeSelf)
        {
            // While waiting, Now minus the target is negative, so each component is negated; a
            // target of 10:05:00 at 10:03:30 gives 0:01:30. Only the hours component is used, not
            // whole days.
            countHour = -System.DateTime.Now.Subtract(newRewardedTime).Hours;
            countMinute = -System.DateTime.Now.Subtract(newRewardedTime).Minutes;
            countSecond = -System.DateTime.Now.Subtract(newRewardedTime).Seconds;
            isReadyOpenChest = isWaitRewarded == 1;
            TimeText.text = isWaitRewarded == 1 ? "Get Rewarded" : (countHour) + ":" + (countMinute).ToString("00") + ":" + (countSecond).ToString("00");
            // While not waiting there are two steps: schedule a target, then poll until it passes.
            if (isWaitRewarded == 0)
            {
                if (isAddTime == 0)
                {
                    // The delay grows with the number of claimed timers: 5 seconds, 5 minutes, 30
                    // minutes, 2 hours, then 20 hours from the fifth on.
                    if (countReward == 0)
                    {
                        newRewardedTime = System.DateTime.Now.AddSeconds(5);
                    }
                    else if (countReward == 1)
                    {
                        newRewardedTime = System.DateTime.Now.AddMinutes(5);
                    }else if(countReward == 2)
                    {
                        newRewardedTime = System.DateTime.Now.AddMinutes(30);
                    }else if(countReward == 3)
                    {
                        newRewardedTime = System.DateTime.Now.AddHours(2);
                    }
                    else
                    {
                        newRewardedTime = System.DateTime.Now.AddHours(20);
                    }
                    // Saves the parts Start needs to rebuild the target.
                    savedTime[0] = newRewardedTime.Hour;
                    PlayerPrefs.SetInt("Hour", savedTime[0]);
                    savedTime[1] = newRewardedTime.Minute;
                    PlayerPrefs.SetInt("Minute", savedTime[1]);
                    savedTime[2] = newRewardedTime.Second;
                    PlayerPrefs.SetInt("Second", savedTime[2]);
                    savedTime[3] = newRewardedTime.Day;
                    PlayerPrefs.SetInt("DayReward", savedTime[3]);
                    isAddTime = 1;
                    PlayerPrefs.SetInt("isAddTime", 1);
                }
                else if (System.DateTime.Now.Subtract(newRewardedTime) >= System.TimeSpan.Zero)
                {
                    // Advancing the stage here means the next schedule uses the longer delay.
                    countReward++;
                    PlayerPrefs.SetInt("countReward", countReward);
                    isWaitRewarded = 1;
                    PlayerPrefs.SetInt("isWaitRewarded", 1);
                    RewardAnim.Play("Complite");
                }
            }
        }
    }
    public void OpenVideoReward()
    {
        // The video window opens only when a chest is ready, but the analytics event is logged on
        // every press.
        if (isReadyOpenChest)
        {
            RewardedVideoWindow.SetActive(true);
        }
        FirebaseAnalytics.LogEvent("main_scen", "main_screen", "push_timer_rewarded");
    }
    public void VideoEndReward()
    {
        
        // Swaps the video window for the claim window.
        RewardedVideoWindow.SetActive(false);
        RewardedWindow.SetActive(true);
    }
    public void GetRewarded()
    {
        
        StartCoroutine(GetRewardCorountine());
        FirebaseAnalytics.LogEvent("main_scen", "timer_rewarded_screen", "push_get_rewarded");
    }
    IEnumerator GetRewardCorountine()
    {
        Particles[1].transform.position = Vector2.zero;
        RewardedWindow.GetComponent<Animator>().Play("Click");
        // Adds rewardCount type-0 chests; rewardCount is initialised to 1.
        GlobalData.ChestCount[0] += rewardCount;
        PlayerPrefs.SetInt("ChestCount" + 0, GlobalData.ChestCount[0]);
        FindObjectOfType<MissionManager>().CheckNewReward();
        // Clearing both flags makes the next RewardedManager frame schedule the following timer.
        isWaitRewarded = 0;
        PlayerPrefs.SetInt("isWaitRewarded", 0);
        isAddTime = 0;
        PlayerPrefs.SetInt("isAddTime", 0);
        RewardAnim.Play("New State");
        yield return new WaitForSeconds(0.5f);
        RewardedWindow.GetComponent<Animator>().Play("Close");
        yield return new WaitForSeconds(0.5f);
        RewardedWindow.SetActive(false);
    }
    public void CloseVideoReward()
    {
      StartCoroutine(CloseVideoRewardCorountine());
    }
    IEnumerator CloseVideoRewardCorountine()
    {
        RewardedVideoWindow.GetComponent<Animator>().Play("Close");
        yield return new WaitForSeconds(0.5f);
        RewardedVideoWindow.SetActive(false);
    }
    private void LoadData()
    {
        // Each value is read only when its key exists; a missing key leaves the field at 0.
        if (PlayerPrefs.HasKey("isAddTime"))
        {
            isAddTime = PlayerPrefs.GetInt("isAddTime");
        }
        if (PlayerPrefs.HasKey("isWaitRewarded"))
        {
            isWaitRewarded = PlayerPrefs.GetInt("isWaitRewarded");
        }
        if (PlayerPrefs.HasKey("Hour"))
        {
            savedTime[0] = PlayerPrefs.GetInt("Hour");
        }
        if (PlayerPrefs.HasKey("Minute"))
        {
            savedTime[1] = PlayerPrefs.GetInt("Minute");
        }
        if (PlayerPrefs.HasKey("Second"))
        {
            savedTime[2] = PlayerPrefs.GetInt("Second");
        }
        if (PlayerPrefs.HasKey("DayReward"))
        {
            savedTime[3] = PlayerPrefs.GetInt("DayReward");
           
        }
        if (PlayerPrefs.HasKey("countReward"))
        {
            countReward = PlayerPrefs.GetInt("countReward");

        }
    }
}

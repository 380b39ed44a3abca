/*
 * Shows a level-up reward window at start when GlobalData.isReadyShowLevelUp is 1, with the
 * player's level in its text. GetRewardWindow grants 150 coins once, clears the flag in memory and
 * in PlayerPrefs, plays coin particles and closes the window in a coroutine.
 */
using Firebase.Analytics;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class StartMainWindow : MonoBehaviour
{
    public GameObject LevelRewardWindow;
    public ParticleSystem ParticleCoin;

    void Start()
    {
        if (GlobalData.isReadyShowLevelUp == 1)
        {
            LevelRewardWindow.SetActive(true);
            LevelRewardWindow.transform.GetChild(0).GetChild(0).GetChild(2).GetComponent<Text>().text = GlobalData.LevelPlayer.ToString();
        }
    }
    void OnEnable()
    {
        FirebaseAnalytics.LogEvent(FirebaseAnalytics.ParameterGroupId, "session_" + GlobalData.SessionCount, "start_main_window" + GlobalData.RoundNumber);
    }

    public void GetRewardWindow()
    {
        // Once the flag is cleared, further taps grant nothing, so the reward is paid only once.
        if (GlobalData.isReadyShowLevelUp == 0) return;

        ParticleCoin.transform.position = LevelRewardWindow.transform.GetChild(0).GetChild(0).position;
        ParticleCoin.Play();

        GlobalData.Coin += 150;
        PlayerPrefs.SetInt("Coin", GlobalData.Coin);

        GlobalData.isReadyShowLevelUp = 0;
        PlayerPrefs.SetInt("isReadyShowLevelUp", 0);

        StartCoroutine(CloseRewardWindow());
    }

    IEnumerator CloseRewardWindow()
    {
        // Waits 0.5 s, plays the "Close" state, then waits 0.3 s more before deactivating, so the
        // animation runs while the window is still active.
        yield return new WaitForSeconds(0.5f);
        LevelRewardWindow.GetComponent<Animator>().Play("Close");
        yield return new WaitForSeconds(0.3f);
        LevelRewardWindow.SetActive(false);
    }
}

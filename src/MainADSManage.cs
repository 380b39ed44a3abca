/*
 * Loads a rewarded video through the RewardBasedVideoAd singleton and sends the reward according
 * to the active scene. In "Main" it goes to the chest card passed to ShowVideo, or to the daily
 * reward when there is no card. In "Game" it goes to the GameManager. After an ad closes, a new
 * one is requested if none is loaded.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using GoogleMobileAds.Api;

public class MainADSManage : MonoBehaviour
{
  public string AppId;       /* Admob App ID */
  public string _videoId;    /* Admob Video ID */

  private DayliReward dayRewardManager;

  private RewardBasedVideoAd videoViewMain;
  /// <summary>
  /// Card from the last shown video; null sends the reward to the daily reward.
  /// </summary>
  private GameObject targetCard;

  void Start()
  {
    MobileAds.SetiOSAppPauseOnBackground(true);
    MobileAds.Initialize(AppId);
    dayRewardManager = FindObjectOfType<DayliReward>();
    MobileAds.Initialize(AppId);
    LoadRewardedVideoAd();
  }

  void LoadRewardedVideoAd()
  {
    videoViewMain = RewardBasedVideoAd.Instance;
    // LoadRewardedVideoAd runs again after every close, so the handlers are removed first to keep
    // one subscription each on the shared instance.
    videoViewMain.OnAdRewarded -= VideoHandelReward;
    videoViewMain.OnAdClosed -= VideoAdClosed;
    videoViewMain.OnAdRewarded += VideoHandelReward;
    videoViewMain.OnAdClosed += VideoAdClosed;

    AdRequest request = new AdRequest.Builder().Build();
    videoViewMain.LoadAd(request, _videoId);
  }

  void OnDestroy()
  {
    videoViewMain.OnAdRewarded -= VideoHandelReward;
    videoViewMain.OnAdClosed -= VideoAdClosed;
  }

  public void VideoHandelReward(object sender, Reward args)
  {
    if (SceneManager.GetActiveScene().name == "Main")
    {
      if (targetCard == null)
      {
        dayRewardManager.VideoEndReward();
      }
      else
      {
        targetCard.transform.parent.parent.GetComponent<PlaceOfChestManager>().OpenCard(3);
      }
    }
    else if (SceneManager.GetActiveScene().name == "Game")
    {
      FindObjectOfType<GameManager>().isRewardedVideoADS();
    }
  }

  public void ShowVideo(GameObject card)
  {
    // When no video is loaded, nothing is shown and targetCard keeps its earlier value.
    if (videoViewMain.IsLoaded())
    {
      videoViewMain.Show();
      if (card != null)
      {
        targetCard = card;
      }
      else
      {
        targetCard = null;
      }
    }
  }

  public void VideoAdClosed(object sender, System.EventArgs args)
  {
    if (!videoViewMain.IsLoaded())
    {
      LoadRewardedVideoAd();
    }
  }
}

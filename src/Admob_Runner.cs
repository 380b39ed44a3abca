/*
 * Creates and loads a bottom banner and an interstitial in Start, but skips all ad setup when
 * GlobalData.NoADSPurchaser is 1. In that case both fields stay null, so BannerManager and
 * ShowInterstitial do nothing. The other methods show or hide the banner, show the interstitial
 * only once it has loaded, show the shared rewarded video if it has loaded, and release both ads.
 */
using UnityEngine;
using GoogleMobileAds.Api;

public class Admob_Runner : MonoBehaviour
{
  public string AppId;           /* Admob App ID */
  public string _bannerId;       /* Admob Banner ID */
  public string _interstitialId; /* Admob Interstitial ID */

  private BannerView bannerView;
  private InterstitialAd interstitial;

  void Start()
  {
    if (GlobalData.NoADSPurchaser == 1)
    {
      return;
    }
    MobileAds.Initialize(AppId);

    bannerView = new BannerView(_bannerId, AdSize.Banner, AdPosition.Bottom);
    bannerView.LoadAd(new AdRequest.Builder().Build());

    interstitial = new InterstitialAd(_interstitialId);
    interstitial.LoadAd(new AdRequest.Builder().Build());
  }

  public void BannerManager(bool show)
  {
    if (bannerView == null)
    {
      return;
    }
    if (show)
    {
      bannerView.Show();
    }
    else
    {
      bannerView.Hide();
    }
  }

  public void ShowInterstitial()
  {
    if (interstitial != null && interstitial.IsLoaded())
    {
      interstitial.Show();
    }
  }

  public void ShowRewardedVideo()
  {
    if (RewardBasedVideoAd.Instance.IsLoaded())
    {
      RewardBasedVideoAd.Instance.Show();
    }
  }

  /// <summary>
  /// Destroys and nulls both ads, so later BannerManager and ShowInterstitial calls do nothing; the
  /// shared rewarded video is left alone.
  /// </summary>
  public void OffADSPurchase()
  {
    if (bannerView != null)
    {
      bannerView.Destroy();
      bannerView = null;
    }
    if (interstitial != null)
    {
      interstitial.Destroy();
      interstitial = null;
    }
  }
}

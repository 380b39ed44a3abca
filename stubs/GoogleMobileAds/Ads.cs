// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): the types that src/GoogleMobileAds and
// the ad code use. No network: LoadAd marks an ad loaded, a rewarded video's Show raises OnAdRewarded
// then OnAdClosed at the end of the frame, as the video ends after the call, a banner keeps whether it is shown; each call writes a Debug.Log line.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) => Debug.Log("Ads: initialize " + appId);
        public static void SetiOSAppPauseOnBackground(bool pause) => Debug.Log("Ads: pause on background " + pause);
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class Reward : EventArgs
    {
        public string Type;
        public double Amount;
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message;
    }

    public class CustomNativeEventArgs : EventArgs { }

    public enum AdPosition { Top, Bottom }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public class RewardBasedVideoAd
    {
        bool loaded;
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            loaded = true;
            Debug.Log("Ads: rewarded video loaded " + adUnitId);
        }

        public bool IsLoaded() => loaded;

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Debug.Log("Ads: rewarded video shown");
            Engine.callbacks.Add(() =>
            {
                OnAdRewarded?.Invoke(this, new Reward { Type = "reward", Amount = 1 });
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }
    }

    public class BannerView
    {
        public bool IsShown { get; private set; }
        public BannerView(string adUnitId, AdSize size, AdPosition position) => Debug.Log("Ads: banner " + adUnitId);

        public void LoadAd(AdRequest request)
        {
            IsShown = true;
            Debug.Log("Ads: banner loaded and shown");
        }

        public void Show() { IsShown = true; Debug.Log("Ads: banner shown"); }
        public void Hide() { IsShown = false; Debug.Log("Ads: banner hidden"); }
        public void Destroy() { IsShown = false; Debug.Log("Ads: banner removed"); }
    }

    public class InterstitialAd
    {
        bool loaded;
        public InterstitialAd(string adUnitId) => Debug.Log("Ads: interstitial " + adUnitId);
        public void LoadAd(AdRequest request) { loaded = true; Debug.Log("Ads: interstitial loaded"); }
        public bool IsLoaded() => loaded;
        public void Show() { loaded = false; Debug.Log("Ads: interstitial shown"); }
        public void Destroy() { loaded = false; Debug.Log("Ads: interstitial removed"); }
    }
}

using System;
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    // This client controls AdLoader. It can be used for creating and
    // controlling an AdLoader, as well as receiving events from the
    // AdLoader.
    public interface IAdLoaderClient
    {
        // The callback that is called when the native ad loader fails to
        // load an ad.
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        // The callback that is called when a custom native template ad has been loaded.
        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        // Starts loading an ad with the AdLoader.
        void LoadAd(AdRequest request);
    }
}

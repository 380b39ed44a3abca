using System.Collections.Generic;

namespace GoogleMobileAds.Common
{
    // This client controls CustomNativeTemplateAd. It can be used for creating and
    // controlling a CustomNativeTemplateAd, as well as receiving events from the
    // CustomNativeTemplateAd.
    public interface ICustomNativeTemplateClient
    {
        // Returns the template id.
        string GetTemplateId();

        // Returns an image given its key.
        byte[] GetImageByteArray(string key);

        // Returns the list of asset names.
        List<string> GetAvailableAssetNames();

        // Returns a text given its key.
        string GetText(string key);

        // Informs the Google Mobile Ads SDK that a click happened on an asset.
        void PerformClick(string assetName);

        // Returns information to the Google Mobile Ads SDK that an impression happened.
        void RecordImpression();
    }
}

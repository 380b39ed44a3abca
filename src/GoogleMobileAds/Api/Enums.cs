using GoogleMobileAds.Common;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Targets ads to the specified gender.
    /// </summary>
    public enum Gender
    {

        /// <summary>
        /// Unknown setting.
        /// </summary>
        Unknown,

        /// <summary>
        /// Targets ads for Male gender.
        /// </summary>
        Male,

        /// <summary>
        /// Targets ads for Female gender.
        /// </summary>
        Female
    }

    /// <summary>
    /// Enumberates the type of native ads.
    /// </summary>
    public enum NativeAdType
    {
        /// <summary>
        /// Defines a native ad whose UI is rendered by a custom native template.
        /// </summary>
        CustomTemplate,
    };
}

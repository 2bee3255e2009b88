namespace GoogleMobileAds.Api
{
    /// <summary>
    /// The different types of native ads.
    /// </summary>
    public enum NativeAdType
    {
        /// <summary>
        /// Ad where the creative assets are rendered with custom UI.
        /// </summary>
        CustomTemplate
    }
}

/// Represents an ad loader client interface.
namespace GoogleMobileAds.Common
{
    using System;
    using GoogleMobileAds.Api;

    /// <summary>
    /// LoadAd returns nothing. Success and failure are reported only through the two events.
    /// </summary>
    public interface IAdLoaderClient
    {
        /// Called when an ad request fails to load.
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        /// Called when a custom native template ad is loaded.
        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        /// Loads a new ad with the specified builder.
        void LoadAd(AdRequest request);
    }
}

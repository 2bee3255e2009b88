namespace GoogleMobileAds.Common
{
    using System.Collections.Generic;

    /// Represents a custom native template ad interface.
    public interface ICustomNativeTemplateClient
    {
        /// Returns the ID of the template used to render this custom native template ad.
        string GetTemplateId();

        /// Returns the custom native template image asset content with the specified key if it is
        /// available; otherwise, returns null.
        byte[] GetImageByteArray(string key);

        /// Returns a list of the current asset names within the CustomNativeTemplateAd.
        List<string> GetAvailableAssetNames();

        /// Returns the custom native template text asset content with the specified key if it is
        /// available; otherwise, returns null.
        string GetText(string key);

        /// Simulates a click on the UIView that corresponds to the given asset. If the assetName
        /// corresponds to a custom image asset then this will respond to user actions.
        void PerformClick(string assetName);

        /// To be called when a user views the native ad. It is required for tracking impressions for
        /// this ad.
        void RecordImpression();
    }
}

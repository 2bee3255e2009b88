namespace GoogleMobileAds.Common
{
    /// Represents the client program used to access Mobile Ads, which is the Unity adapter.
    public interface IMobileAdsClient
    {
        /// Initializes the Mobile Ads SDK using the given application ID.
        void Initialize(string appId);

        /// Sets the application volume of audio played from video ads.
        void SetApplicationVolume(float volume);

        /// Sets the application muted property of audio played from video ads.
        void SetApplicationMuted(bool muted);

        /// Sets the iOS app's pause on background behavior.
        void SetiOSAppPauseOnBackground(bool pause);
    }
}

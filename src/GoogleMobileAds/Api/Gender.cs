namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Represents the gender of a user for ad targeting.
    /// </summary>
    public enum Gender
    {
        /// <summary>
        /// Represents a gender value is unknown.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Represents the male gender.
        /// </summary>
        Male,

        /// <summary>
        /// Represents the female gender.
        /// </summary>
        Female
    }
}

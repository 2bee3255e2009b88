namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Specifies the screen position to place ad views within an application.
    /// </summary>
    public enum AdPosition
    {
        /// <summary>
        /// Values are implicit, Top = 0 through Center = 6. Inserting or reordering members changes
        /// them.
        /// </summary>
        Top,
        Bottom,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        Center
    }
}

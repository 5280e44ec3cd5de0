// Banner sizes, as defined in the developer guide documentation.
public enum GADBannerSize
{
    /// <summary>
    /// Starts at 1, so a default 0 matches no size.
    /// </summary>
    BANNER = 1,

    SMART_BANNER = 2,

    FULL_BANNER = 3,

    LEADERBOARD = 4,

    MEDIUM_RECTANGLE = 5
}

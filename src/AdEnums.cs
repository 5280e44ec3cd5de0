using UnityEngine;

// Supported Banner Sizes
public enum AdSize
{
	BANNER, // Screen width x 50 height (phones), or 468x60 (tablets)
	IAB_MRECT, // 300x250
	IAB_BANNER, // 468x60
	IAB_LEADERBOARD, // 728x90
	SMART_BANNER // Screen width  x 50, 32 or 90 height
}

public enum AdHorizontalPosition
{
	CENTER_HORIZONTAL, 	// Center top.
	LEFT,					// Left top
	RIGHT					// Right top
}

/// <summary>
/// CENTER_VERTICAL is 0, so it is the value of an unset field.
/// </summary>
public enum AdVerticalPosition
{
	CENTER_VERTICAL,		// Center top
	TOP,					// Top
	BOTTOM 					// Bottom
}

public enum AdOrientation
{
	HORIZONTAL, // Banner is displayed in horizontal orientation
	VERTICAL    // Banner is displayed in vertical orientation
}

// Banner style on iPhones. This setting is available for test advertisements only
public enum AdMockupStyle
{
	DARK,
	LIGHT
}

/// <summary>
/// UNKNOWN is 0, so a zero or unset value reads as UNKNOWN.
/// </summary>
public enum AdGender
{
    UNKNOWN = 0,
    MALE = 1,
    FEMALE = 2
}

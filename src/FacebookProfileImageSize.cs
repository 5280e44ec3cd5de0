using UnityEngine;

// FacebookProfileImageSize
// Enumerated data type representing the different sizes of profile images supported by the
// Facebook iOS/Android SDK. Mapped to strings required by Facebook Unity proxy calls.
public enum FacebookProfileImageSize
{
	/// <summary>
	/// Numbered 0 to 3 in this order, so large is the default value.
	/// </summary>
	large,
	normal,
	small,
	square
}

/// <summary>
/// Nine screen anchors in three rows (upper, middle, lower), each row running left to right.
/// </summary>
public enum ScreenPosition {
	UpperLeft,
	UpperMiddle,
	UpperRight,

	Left,
	Middle,
	Right,

	LowerLeft,
	LowerMiddle,
	LowerRight
}

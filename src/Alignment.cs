/// <summary>
/// Nine anchor positions: three rows crossed with left, center and right.
/// </summary>
public enum Alignment
{
	TopLeft,
	TopCenter,
	TopRight,
	MiddleLeft,
	MiddleCenter,
	MiddleRight,
	BottomLeft,
	BottomCenter,
	BottomRight
}

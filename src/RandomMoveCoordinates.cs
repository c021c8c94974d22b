/// <summary>
/// Axis sets for random movement; None is 0, so it is the default.
/// </summary>
public enum RandomMoveCoordinates
{
	None,
	XY,
	XZ,
	YZ,
	XYZ
}

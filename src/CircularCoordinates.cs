/// <summary>
/// Names three coordinate planes by axis pair, numbered 0 to 2.
/// </summary>
public enum CircularCoordinates
{
    XY = 0,
    XZ = 1,
    YZ = 2,
}

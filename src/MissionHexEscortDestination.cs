/// <summary>
/// Highlighted destination hex that adds only an empty public constructor to MissionHexImportant.
/// </summary>
public class MissionHexEscortDestination : MissionHexImportant
{
	public MissionHexEscortDestination() {}
} // end class

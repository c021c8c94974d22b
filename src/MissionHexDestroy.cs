/// <summary>
/// Marker base for hexes that must be destroyed.
/// </summary>
public class MissionHexDestroy : MissionHexBase
{
	
} // end MissionHexDestroy

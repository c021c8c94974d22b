using UnityEngine;

/// <summary>
/// Marker hex with no behavior of its own.
/// </summary>
public class MissionHexLivestock : MissionHexBase
{
	
} // end MissionHexLivestock

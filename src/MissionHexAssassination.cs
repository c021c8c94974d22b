using UnityEngine;

/// <summary>
/// Marker hex with no behavior of its own.
/// </summary>
public class MissionHexAssassination : MissionHexBase
{
	
} // end MissionHexAssassination

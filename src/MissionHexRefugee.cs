using UnityEngine;

/// <summary>
/// Marker hex with no behavior of its own.
/// </summary>
public class MissionHexRefugee : MissionHexBase
{
	
} // end MissionHexRefugee

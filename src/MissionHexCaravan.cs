using UnityEngine;

/// <summary>
/// Marker hex that gets the highlight from MissionHexImportant.
/// </summary>
public class MissionHexCaravan : MissionHexImportant
{
	
} // end MissionHexCaravan

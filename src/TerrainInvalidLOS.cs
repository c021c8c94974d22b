/// <summary>
/// Invalid hex that also blocks line of sight across it (e.g. a cliff or a wall at the board's
/// edge). Being a TerrainInvalid, no unit may enter it, flying units included.
/// </summary>
public class TerrainInvalidLOS : TerrainInvalid
{
	#region Terrain Rules

	public override bool BlocksLOS
	{
		get { return true; }
	}

	#endregion
}

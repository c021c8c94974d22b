/// <summary>
/// Tent: units may enter and pass through it, and it blocks line of sight across the hex.
/// </summary>
public class TerrainTent : TerrainBase
{
	#region Terrain Rules

	public override bool CanEnter
	{
		get { return true; }
	}

	public override bool StopsMovement
	{
		get { return false; }
	}

	public override bool BlocksLOS
	{
		get { return true; }
	}

	#endregion
}

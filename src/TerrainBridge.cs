/// <summary>
/// Bridge: a crossing over water that units enter and pass like open ground; it does not block line of sight.
/// </summary>
public class TerrainBridge : TerrainBase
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
		get { return false; }
	}

	#endregion
}

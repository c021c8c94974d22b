/// <summary>
/// Water: no unit may stand on it (flying units pass over it), and distance maps never step onto it. It does not block line of sight.
/// </summary>
public class TerrainWater : TerrainBase
{
	#region Terrain Rules

	public override bool CanEnter
	{
		get { return false; }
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

/// <summary>
/// Invalid: a hex outside the field of play. No unit may enter it, flying units included (HexController checks for it before the flying exemption). It does not block line of sight.
/// </summary>
public class TerrainInvalid : TerrainBase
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

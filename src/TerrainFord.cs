/// <summary>
/// Ford: a shallow crossing of water. Units may enter it but must end their move there; it does not block line of sight.
/// </summary>
public class TerrainFord : TerrainBase
{
	#region Terrain Rules

	public override bool CanEnter
	{
		get { return true; }
	}

	public override bool StopsMovement
	{
		get { return true; }
	}

	public override bool BlocksLOS
	{
		get { return false; }
	}

	#endregion
}

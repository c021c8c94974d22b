using UnityEngine;

/// <summary>
/// Swarm token laid on an empty hex by LoreCardSummonSwarm. Units may enter it, but it stops
/// every unit that does, even those that ignore movement rules (see HexController.StopsMovement),
/// and path searches cost leaving it as an occupied hex. It does not block line of sight.
/// </summary>
public class TerrainSwarm : TerrainBase
{
	#region Members

	private EffectBase _swarmEffect;

	#endregion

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

	#region MonoBehaviour

	protected override void Awake()
	{
		base.Awake();

		// The token is shown on the hex for as long as the swarm lies there.
		_swarmEffect = EffectFactory.Create(EffectType.SummonSwarm, transform.position, Faction.Uthuk);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		if (_swarmEffect != null)
		{
			Destroy(_swarmEffect.gameObject);
		}
	}

	#endregion
}

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Building: a unit entering it ends its move (massive units cannot enter, see HexController), it
/// blocks line of sight, and it shelters its occupant: a unit attacking into it rolls one die
/// fewer. Destroy-hexes and stronghold missions raze it by removing this component; building
/// search missions count the hexes that carry it.
/// </summary>
public class TerrainBuilding : TerrainBase, ITerrainEnteredEffect
{
	#region Constants

	private const int kAttackerDiceDelta = -1;
	private const float kEffectDisplayTime = 0.5f;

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
		get { return true; }
	}

	#endregion

	#region TerrainBase Overrides

	protected override void CreateUnitModifiers(UnitController unit, List<ModifierBase> createdMods)
	{
		createdMods.Add(ModifierCombatDieQuantity.Create(unit, ModifierTiming.PreRoll, kAttackerDiceDelta, ModifierCombatType.WhenDefender, this));
	}

	public override IEnumerator CoroutineDisplayEffect(CombatResults results)
	{
		EffectFactory.Create(EffectType.BuildingCombat, transform.position);
		yield return new WaitForSeconds(kEffectDisplayTime);
	}

	#endregion

	#region ITerrainEnteredEffect

	public IEnumerator CoroutineUnitCompletedEnter(UnitController unit)
	{
		if (unit == null)
		{
			yield break;
		}

		AudioController.Play(SoundHookID.Effect_EnterBuilding);
		EffectFactory.Create(EffectType.BuildingEnter, transform.position);
		yield return new WaitForSeconds(kEffectDisplayTime);
	}

	#endregion
}

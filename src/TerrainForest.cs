using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Forest: a unit entering it ends its move, it blocks line of sight, and a unit fighting out of
/// it rolls at most kMaxDice dice. The cap is a die-maximum modifier on the unit with the forest
/// as its source, on the attacking side; UnitAbilityBanditForest turns it to the defending side
/// for Bandits, and ModifierIgnoreTerrainMods (flying units) blocks it.
/// </summary>
public class TerrainForest : TerrainBase, ITerrainEnteredEffect
{
	#region Constants

	private const int kMaxDice = 2;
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
		createdMods.Add(ModifierCombatDieMax.Create(unit, kMaxDice, ModifierCombatType.WhenAttacker, this));
	}

	public override IEnumerator CoroutineDisplayEffect(CombatResults results)
	{
		EffectFactory.Create(EffectType.ForestCombat, transform.position);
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

		AudioController.Play(SoundHookID.Effect_EnterForest);
		EffectFactory.Create(EffectType.ForestEnter, transform.position);
		yield return new WaitForSeconds(kEffectDisplayTime);
	}

	#endregion
}

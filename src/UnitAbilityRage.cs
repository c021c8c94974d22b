using System.Collections;
using UnityEngine;

/// <summary>
/// Adds one attack die per missing hit point while attacking.
/// </summary>
public class UnitAbilityRage : UnitAbilityBase
{
	public override string IconSpriteName { get { return "icon_Rage"; } }

	private ModifierCombatDieQuantity _rageModifier;

	public override bool WillHaveCombatEffect(CombatResults combat)
	{
		// if we have no missing HP this won't have a combat effect.
		if(_unit == null || _rageModifier == null)
		{
			return false;
		}

		// Example: MaxHP 8 with CurrentHP 5 gives 3 extra dice; at full health the delta is 0 and
		// no effect is reported.
		int missingHP = _unit.UnitData.MaxHP - _unit.UnitData.CurrentHP;

		// The delta is refreshed on every query, so it tracks damage taken since the modifier was
		// created.
		_rageModifier.RawDiceDelta = missingHP;

		return missingHP > 0;
	}

	public override IEnumerator CoroutineDisplayEffect(CombatResults combat)
	{
		AudioController.Play(SoundHookID.Ability_Rage);
		EffectFactory.Create(EffectType.Rage, transform.position, Faction.Uthuk);

		// Artificial delay to extend the amount of time space bar can be held down for at beginning of combat.
		yield return new WaitForSeconds(0.5f);
	}

	public override void ModifierDestroyed(ModifierBase removedMod)
	{
		// The modifier is never recreated, so after removal this ability stays inert.
		_rageModifier = null;
	}

	protected override void Initialize()
	{
		base.Initialize();

		_rageModifier = ModifierCombatDieQuantity.Create(_unit, ModifierTiming.PreRoll, 0, ModifierCombatType.WhenAttacker, this);
		AddModifier(_rageModifier);
	}
}

/*
 * Heroic ability run at PostDamage timing through a ModifierCombatHeroicAbility. It fires when the
 * combat is valid, the defending hex is adjacent to this unit and at least one heroic face was
 * rolled. The display plays the attacker's heroic animation and a poison start effect, then deals
 * one damage per heroic face to the defender. A surviving defender is then poisoned unless it
 * already was.
 */
using System.Collections;
using UnityEngine;

public class UnitAbilityStinger : UnitAbilityBase
{
	public override string IconSpriteName { get { return "icon_Stinger"; } }

	public override bool WillHaveCombatEffect(CombatResults combat)
	{
		if(combat == null || !combat.IsValid())
		{
			return false;
		}

		// has to be adjacent
		if(!HexHelper.AreAdjacentHexes(_unit.CurrentHex, combat.DefendingHex))
		{
			return false;
		}

		// has to roll at least one heroic
		return (combat.GetDieFaceCount(DieResult.Heroic) > 0);
	}

	public override IEnumerator CoroutineDisplayEffect(CombatResults combat)
	{
		EffectFactory.Create(EffectType.Stinger, combat.Attacker.transform.position, Faction.Uthuk);
		AudioController.Play(SoundHookID.Ability_Stinger);

		// Read before the damage, so a defender that was already poisoned doesn't get a second
		// ModifierStatusPoisoned component.
		bool isAlreadyPoisoned = combat.Defender.HasModifier<ModifierStatusPoisoned>(true);
		float attackAnimDuration = combat.Attacker.UnitView.SetUnitAnimation(UnitSingleAnimController.UnitAnimationState.Heroic, true);
			
		yield return new WaitForSeconds(attackAnimDuration);

		EffectFactory.Create(EffectType.PoisonStart, combat.Defender.transform.position, Faction.Uthuk);
		yield return new WaitForSeconds(1f);

		// apply damage
		int numHeroics = combat.GetDieFaceCount(DieResult.Heroic);
		combat.DieResultProcessing = DieResult.Heroic;
		// Heroics are passed as a negative amount; two heroic faces pass -2.
		yield return StartCoroutine(combat.Defender.CoroutineApplyDamage(-numHeroics));
		combat.CombatAnimationDisplayed = true;

		// Has the unit been destroyed?
		if(combat.Defender.UnitData.IsDead)
		{
			yield break;
		}

		yield return null;

		AudioController.Play(SoundHookID.Effect_Poison_Initial);		
		if(!isAlreadyPoisoned)
		{
			combat.Defender.gameObject.AddComponent<ModifierStatusPoisoned>();
		}
	}

	protected override void Initialize()
	{
		base.Initialize();

		AddNewModifier();
	}

	private void AddNewModifier()
	{
		// Create and add modifier to implement the ability on the unit that owns this ability.
		ModifierCombatHeroicAbility heroicAbilityMod = ModifierCombatHeroicAbility.Create(_unit, ModifierTiming.PostDamage, this);
		AddModifier(heroicAbilityMod);
	}
}

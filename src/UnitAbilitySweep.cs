using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnitAbilitySweep : UnitAbilityBase
{
	public override string IconSpriteName { get { return "icon_Sweep"; } }

	public override bool WillHaveCombatEffect(CombatResults combat)
	{
		return HasHeroicResult(combat);
	}

	public override IEnumerator CoroutineDisplayEffect(CombatResults combat)
	{
		int numHeroics = combat.GetDieFaceCount(DieResult.Heroic);
		if(numHeroics <= 0)
		{
			yield break;
		}

		yield return PersistentGameObject.Instance.StartCoroutine(CameraController.Instance.CoroutineAnimateFocusWorldPositionTo(combat.Attacker.transform.position, 0.55f));
		
		AudioController.Play(SoundHookID.Ability_RavosSweep);
		float heroicAnimationDuration = _unit.UnitView.SetUnitAnimation(UnitSingleAnimController.UnitAnimationState.Heroic, true);
		
		yield return new WaitForSeconds(0.3f * heroicAnimationDuration);

		EffectFactory.Create(EffectType.RavosSweep, combat.Attacker.transform.position, Faction.Uthuk);

		// We need to store a separate list because apply damage takes a while, and the heroic numbers would be updated by the time we applied.
		List<UnitController> unitsToDmg = new List<UnitController>();
		// Every adjacent enemy is hit, not only the defender; allies are skipped.
		HashSet<HexController> surroundingHexes = _unit.CurrentHex.GetSurroundingHexes();
		foreach (HexController surroundingHex in surroundingHexes)
		{
			if(!surroundingHex.Data.IsEmpty && surroundingHex.Data.CurrentUnit.UnitData.PlayerID != _unit.UnitData.PlayerID)
			{
				unitsToDmg.Add(surroundingHex.Data.CurrentUnit);
			}
		}

		combat.CombatAnimationDisplayed = true;
		combat.DieResultProcessing = DieResult.Heroic;

		Coroutine lastCoroutine = null;
		Coroutine defenderCoroutine = null;
		if (unitsToDmg.Count > 0)
		{
			for (int i = 0; i < unitsToDmg.Count; i++)
			{
				// The defender takes damage through the combat sequence so the combat result is
				// updated; other units take out-of-combat damage.
				if(unitsToDmg[i] == combat.Defender)
				{
					// All damage coroutines run at the same time; the defender's and the last one
					// started are awaited, so other earlier ones may still be running.
					defenderCoroutine = StartCoroutine(DamageLogic.CoroutineCombatDamageSequence(-numHeroics, combat));
					continue;
				}

				lastCoroutine = StartCoroutine(DamageLogic.CoroutineDamageOutOfCombat(unitsToDmg[i], -numHeroics));
			}
			yield return lastCoroutine;
			if (defenderCoroutine != null)
			{
				yield return defenderCoroutine;
			}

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
		ModifierCombatHeroicAbility heroicAbilityMod = ModifierCombatHeroicAbility.Create(_unit, ModifierTiming.PreRetreat, this);
		AddModifier(heroicAbilityMod);
	}
}

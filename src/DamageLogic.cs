/*
 * Applies damage to units in and out of combat, first passing the value through
 * ModifierCombatDamageBlock modifiers and then starting coroutines on PersistentGameObject to
 * apply what remains. In combat, the defender's defensive blocks and then the attacker's offensive
 * blocks adjust the value, a Damage timing window runs, and on a negative result hit particles and
 * optional camera shake play before the defender takes the damage. Out of combat only the target's
 * defensive blocks apply. Negative deltaHP means damage; zero or positive values apply nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class DamageLogic
{
	/// <summary>
	/// Same sequence with no extra particle callback.
	/// </summary>
	public static IEnumerator CoroutineCombatDamageSequence(int deltaHP, CombatResults combat)
	{
		return DamageLogic.CoroutineCombatDamageSequence(deltaHP, combat, null);
	}

	public static IEnumerator CoroutineCombatDamageSequence(int deltaHP, CombatResults combat, Action<UnitSingleEffectsSpawn> spawnParticlesFunc)
	{
		HashSet<ModifierCombatDamageBlock> damageBlocks = combat.Defender.GetModifiers<ModifierCombatDamageBlock>(false);
		if (damageBlocks != null)
		{
			foreach (ModifierCombatDamageBlock mod in damageBlocks)
			{
				if (mod.IsDefensive())
				{
					deltaHP = mod.ApplyDamageModification(deltaHP);
				}
			}
		}
		damageBlocks = combat.Attacker.GetModifiers<ModifierCombatDamageBlock>(false);
		if (damageBlocks != null)
		{
			foreach (ModifierCombatDamageBlock mod2 in damageBlocks)
			{
				if (mod2.IsOffensive())
				{
					deltaHP = mod2.ApplyDamageModification(deltaHP);
				}
			}
		}
		// The Damage window may change the combat's current timing, so it is saved here and
		// restored afterwards for the caller's phase.
		ModifierTiming before = combat.CurrentModifierTiming;
		yield return PersistentGameObject.Instance.StartCoroutine(PhaseAttack.CoroutinePerformModifierTimingWindow(ModifierTiming.Damage, combat));
		combat.CurrentModifierTiming = before;
		if (deltaHP < 0)
		{
			List<UnitSingleEffectsSpawn> weaponEffects = DamageLogic.GetEffectSpawnForDamage(combat.Defender, deltaHP);
			if (weaponEffects != null && weaponEffects.Count > 0)
			{
				float cameraShakeFactor = DamageLogic.GetCameraShakeFactor(combat);
				if (cameraShakeFactor > 0f)
				{
					// Shake strength grows with damage: a factor of 0.06 and deltaHP of -3 give
					// 0.18.
					CameraController.Instance.ShakeCamera(cameraShakeFactor * -deltaHP, 0.2f);
				}
				foreach (UnitSingleEffectsSpawn weaponEffect in weaponEffects)
				{
					weaponEffect.SpawnHitParticles();
					if (spawnParticlesFunc != null)
					{
						spawnParticlesFunc(weaponEffect);
					}
				}
			}
			yield return PersistentGameObject.Instance.StartCoroutine(combat.Defender.CoroutineApplyDamage(deltaHP));
		}
		yield break;
	}

	public static IEnumerator CoroutineDamageOutOfCombat(UnitController targetUnit, int deltaHP)
	{
		HashSet<ModifierCombatDamageBlock> modifiers = targetUnit.GetModifiers<ModifierCombatDamageBlock>(false);
		if (modifiers != null)
		{
			foreach (ModifierCombatDamageBlock mod in modifiers)
			{
				if (mod.IsDefensive())
				{
					// Kept so a block that refreshes for every source gets its full ignore amount
					// back after absorbing this hit.
					int originalDamageToIgnore = mod.DamageToIgnore;
					deltaHP = mod.ApplyDamageModification(deltaHP);
					if (mod.HadEffect)
					{
						// Started without yielding, so the block's effect runs alongside the
						// damage; the target stands as both attacker and defender.
						PersistentGameObject.Instance.StartCoroutine(mod.CoroutinePerform(new CombatResults(targetUnit, targetUnit)));
						if (mod.RefreshEverySource)
						{
							mod.DamageToIgnore = originalDamageToIgnore;
							mod.HadEffect = false;
						}
					}
				}
			}
		}
		if (deltaHP < 0)
		{
			yield return PersistentGameObject.Instance.StartCoroutine(targetUnit.CoroutineApplyDamageOutOfCombat(deltaHP));
		}
		yield break;
	}

	public static List<UnitSingleEffectsSpawn> GetEffectSpawnForDamage(UnitController unit, int deltaHP)
	{
		List<UnitSingleAnimController> unitModels = unit.UnitView.GetActiveModels();
		List<UnitSingleEffectsSpawn> weaponEffectsToSpawn = null;
		if (unitModels != null)
		{
			// One effect per damage point, capped at the model count: deltaHP -2 with five models
			// checks the first two. Null models or ones lacking the component use up a slot; the
			// result is null if none is found.
			int needToSpawnEffect = Mathf.Abs(deltaHP);
			for (int i = 0; i < needToSpawnEffect; i++)
			{
				if (i >= unitModels.Count)
				{
					break;
				}
				if (unitModels[i] != null)
				{
					UnitSingleEffectsSpawn weaponEffects = unitModels[i].GetComponent<UnitSingleEffectsSpawn>();
					if (weaponEffects != null)
					{
						if (weaponEffectsToSpawn == null)
						{
							weaponEffectsToSpawn = new List<UnitSingleEffectsSpawn>();
						}
						weaponEffectsToSpawn.Add(weaponEffects);
					}
				}
			}
		}
		return weaponEffectsToSpawn;
	}

	public static float GetCameraShakeFactor(CombatResults combat)
	{
		if (combat == null)
		{
			return 0f;
		}
		UnitData attackerData = combat.Attacker.UnitData;
		UnitData.UnitType unitID = attackerData.UnitID;
		// Only these four unit types shake the camera; every other type returns 0.
		if (unitID != UnitData.UnitType.Daqan_RuneGolem && unitID != UnitData.UnitType.Uthuk_Obscene && unitID != UnitData.UnitType.Uthuk_ChaosLord && unitID != UnitData.UnitType.Daqan_Roc)
		{
			return 0f;
		}
		return 0.06f;
	}
}

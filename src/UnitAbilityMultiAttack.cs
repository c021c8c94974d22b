/*
 * Gives a unit extra attacks through one combat modifier whose DeltaAttacks holds the pending
 * bonus. Initialize creates it from NumAdditionalAttacks, each move phase start passes
 * DeltaAttacks to ModifierCombatMultiAttack.ModifyAdditionalAttacks, and each phase end restores
 * DeltaAttacks from NumAdditionalAttacks. In combat, WillHaveCombatEffect claims the static
 * ModifierUsed flag once the attacker has no primary attack left, and CoroutineDisplayEffect shows
 * the text, zeroes DeltaAttacks and clears the flag. For AI players the display is deferred
 * through a dummy PreRoll modifier, which re-enters both methods on their PreRoll path.
 */
using System.Collections;
using UnityEngine;

public class UnitAbilityMultiAttack : UnitAbilityBase
{
	[Tooltip("Additional attacks when this unit attacks. Includes any additional attacks on unit by abilities or upgrades")]
	public int NumAdditionalAttacks;
	public string LocKeyEffectText;

	protected ModifierCombatMultiAttack _modMultiAttack;
	/// <summary>
	/// Made only on the AI path; it lives until the PreRoll display or the next phase end destroys
	/// it.
	/// </summary>
	protected ModifierCombatDummy _modAIDisplayTiming;

	public override bool WillHaveCombatEffect(CombatResults combat)
	{
		// At PreRoll timing an effect is always reported, so the deferred AI display gets to run.
		if(combat.CurrentModifierTiming == ModifierTiming.PreRoll)
		{
			return true;
		}

		if(ModifierCombatMultiAttack.ModifierUsed || _modMultiAttack == null || _modMultiAttack.DeltaAttacks <= 0)
		{
			return false;
		}

		// only return true if at the end of primary timing
		if(ModifierCombatMultiAttack.HasPrimaryAttackLeft(combat.Attacker))
		{
			return false;
		}

		// The flag is static on ModifierCombatMultiAttack, so it blocks every multi-attack check
		// until CoroutineDisplayEffect clears it.
		ModifierCombatMultiAttack.ModifierUsed = true;
		return true;
	}

	public override IEnumerator CoroutineDisplayEffect(CombatResults combat)
	{
		if(combat.CurrentModifierTiming == ModifierTiming.PreRoll)
		{
			PersistentGameObject.Instance.StartCoroutine(CoroutineShowEffect(combat.Attacker));
			yield return new WaitForSeconds(1f);
			// wait for effect on display timer to be used.
			Destroy(_modAIDisplayTiming);
			_modAIDisplayTiming = null;
			yield break;
		}

		if(!IsUnitValid() || _modMultiAttack == null || _modMultiAttack.DeltaAttacks <= 0)
		{
			yield break;
		}

		if(GameController.Instance.CurrentPlayer.IsAI)
		{
			// for the AI we want to delay processing after the attacker is chosen.
			_modAIDisplayTiming = ModifierCombatDummy.Create(combat.Attacker, ModifierTiming.PreRoll, ModifierCombatType.WhenAttacker, this);
		}
		else
		{
			// human players need the multiattack effect here to reset the primary attack multiplier to allow for additional attacks
			PersistentGameObject.Instance.StartCoroutine(CoroutineShowEffect(combat.Attacker));
			yield return new WaitForSeconds(1f);
		}

		// reset modifier as if this ability is finished. A new modifier will be re-added right after
		_modMultiAttack.DeltaAttacks = 0;
		ModifierCombatMultiAttack.ModifierUsed = false;
	}

	public override void ModifierDestroyed(ModifierBase removedMod)
	{
		if(_modMultiAttack == removedMod)
		{
			RemoveModifiers();
			_modMultiAttack = null;
		}

		base.ModifierDestroyed(removedMod);
	}

	protected override void Initialize()
	{
		base.Initialize();

		AddNewModifier();

		RegisterForActions();
	}

	protected override void OnPhaseBegin(PhaseBase phase)
	{
		PhaseMove moveAction = phase as PhaseMove;

		if(moveAction == null)
		{
			return;
		}

		if(_modMultiAttack == null)
		{
			return;
		}

		ModifierCombatMultiAttack.ModifyAdditionalAttacks(_unit, _modMultiAttack.DeltaAttacks);
	}

	protected override void OnPhaseEnded(PhaseBase action)
	{
		base.OnPhaseEnded(action);

		if(_modMultiAttack != null)
		{
			_modMultiAttack.DeltaAttacks = NumAdditionalAttacks;
		}

		if (_modAIDisplayTiming != null)
		{
			Destroy(_modAIDisplayTiming);
			_modAIDisplayTiming = null;
		}
	}

	private void AddNewModifier()
	{
		if(_modMultiAttack != null)
		{
			_modMultiAttack.DestroyModifier();
		}

		_modMultiAttack = ModifierCombatMultiAttack.Create(_unit, NumAdditionalAttacks, this);
		AddModifier(_modMultiAttack);
	}

	protected IEnumerator CoroutineShowEffect(UnitController attacker)
	{
		EffectBase _newEffect = EffectFactory.Create(EffectType.EmptyText, attacker.transform.position, GameController.Instance.GetPlayerForID(attacker.UnitData.PlayerID).Data.Faction);
		EffectBillboardText _effectComponent = _newEffect.GetComponent<EffectBillboardText>();
		if(_effectComponent != null && !string.IsNullOrEmpty(LocKeyEffectText))
		{
			_effectComponent.SetEffectText(Localization.Get(LocKeyEffectText));
		}

		yield return StartCoroutine(EffectBase.CoroutineWaitForEffectCompletion(_newEffect));
	}

	void CleanupModifiers()
	{
		RemoveModifiers();
		_modMultiAttack = null;
	}
}

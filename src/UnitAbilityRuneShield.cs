using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnitAbilityRuneShield : UnitAbilityBase, IModifierSourceAltDescription
{
	public override string IconSpriteName { get { return "icon_RuneShield"; } }
	public override string ModifierTitle { get { return Localization.Get("Ability_RuneShield_Title"); } }
	public override string ModifierDescription { get { return Localization.Get("Ability_RuneShield_Description"); } }

	public string GetModifierDescriptionTarget(IModifierTarget target)
	{
		return ((target != null && target == _unit) ? ModifierDescription : Localization.Get("Ability_Shielded_Description"));
	}

	public string GetModifierTitleTarget(IModifierTarget target)
	{
		return ((target != null && target == _unit) ? ModifierTitle : Localization.Get("Ability_Shielded_Title"));
	}
	
	/// <summary>
	/// One passive effect per shielded unit, each parented to that unit so it can be matched when
	/// its modifier is destroyed.
	/// </summary>
	private IList<EffectBase> _persistentEffects;

	protected override void Initialize()
	{
		// reserve enough so size of enemy hexes are less than capacity to avoid constant resizing of this list.
		// room for 6 enemies.
		_persistentEffects = new List<EffectBase>(6);

		base.Initialize();
	}

	/// <summary>
	/// Outside the owner's turn, the shields are removed at end turn, so they last through exactly
	/// one opponent turn.
	/// </summary>
	protected override void OnPhaseBegin(PhaseBase action)
	{
		if(IsOwnersTurn())
		{
			return;
		}

		PhaseEndTurn endTurnAction = action as PhaseEndTurn;
		if(endTurnAction != null)
		{
			RemoveModifiers();
			RemoveEffects();
		}
	}

	protected override void OnPhaseEnded(PhaseBase action)
	{
		if(!IsOwnersTurn())
		{
			return;
		}

		PhaseMove moveAction = action as PhaseMove;
		// Mobility moves are excluded, and only an activated unit casts the shield.
		if(moveAction != null && !(moveAction is PhaseMobility) && _unit.IsActivated)
		{
			AddModifiers();
		}
	}

	private bool IsOwnersTurn()
	{
		return (_unit != null && _unit.UnitData.PlayerID == GameController.Instance.CurrentPlayer.Data.ID);
	}

	private void RemoveEffects()
	{
		for (int i = 0; i < _persistentEffects.Count; i++)
		{
			if(_persistentEffects[i] == null)
			{
				continue;
			}

			Destroy(_persistentEffects[i].gameObject);
			_persistentEffects[i] = null;
		}
		_persistentEffects.Clear();
	}
	
	//resets the modifiers to the reset state after combat
	private void ResetModifiers(UnitController unitDoneFighting)
	{
		ModifierCombatDamageBlock modCombat = unitDoneFighting.GetComponent<ModifierCombatDamageBlock>();

		// Reset only blocks created by this ability, not another source's damage block on the same
		// unit.
		if(modCombat != null && (object)modCombat.Source == this)
		{
			modCombat.Reset(1);
		}
	}

	public override bool WillHaveCombatEffect(CombatResults combat)
	{
		ModifierCombatDamageBlock modCombat = combat.Defender.GetComponent<ModifierCombatDamageBlock>();

		// A block marked Blocked is a duplicate from a second rune shield and never displays, so
		// overlapping shields show one effect.
		return (modCombat != null && !modCombat.Blocked && combat.Defender != null && modCombat.HadEffect);
	}

	public override IEnumerator CoroutineDisplayEffect(CombatResults combat)
	{
		if(combat == null)
		{
			yield break;
		}

		// using the combat.Defender here because that is the unit we are displaying the effect for in case the combat has changed since activating the ability.
		// ability modifiers are run before any effects are displayed, so combat may have already updated.
		GameUICombatResults combatUI = GameUIManager.Instance.CombatArea;
		if(combatUI != null)
		{
			combatUI.HighlightPipInDesiredDieResultResolution(combat, DieResult.Hit);
		}

		AudioController.Play(SoundHookID.Ability_RuneShield_Combat);

		EffectFactory.Create(EffectType.RuneShieldCombat, combat.Defender.transform.position, Faction.Daqan);

		yield return new WaitForSeconds(0.5f);
	}

	public override void ModifierDestroyed(ModifierBase removedMod)
	{
		// we need to destroy the effect associated with the modifier.
		for (int i = 0; i < _persistentEffects.Count; i++)
		{
			if(_persistentEffects[i] == null)
			{
				continue;
			}

			// Effects are parented to the shielded unit, so matching the parent finds the effect
			// that belongs to the removed modifier.
			if(removedMod.transform == _persistentEffects[i].transform.parent)
			{
				// The combat-done callback is unhooked together with the effect so a removed
				// shield is no longer reset.
				removedMod.gameObject.GetComponent<UnitController>().UnitCombatDone -= ResetModifiers;
				Destroy(_persistentEffects[i].gameObject);
				_persistentEffects[i] = null;
				return;
			}
		}
	}

	public void AddModifiers()
	{
		bool neededNewEffect = false;

		// Surrounding hexes are the neighbors of the caster's own hex; the caster itself is
		// shielded only if that set includes its hex.
		foreach(HexController hex in _unit.CurrentHex.GetSurroundingHexes())
		{
			// units that are destroyed this turn may still be here.
			if (hex.Data.IsEmpty) continue;

			UnitController surroundUnit = hex.Data.CurrentUnit;

			// don't give to just anyone... only yourself and your allies
			if(surroundUnit.UnitData.PlayerID != GameController.Instance.CurrentPlayer.Data.ID)
			{
				continue;
			}

			// Do we already have a modifier?
			bool hadDamageBlockModifier = false;
			if(surroundUnit.HasModifier<ModifierCombatDamageBlock>())
			{
				foreach(ModifierCombatDamageBlock modBlock in surroundUnit.GetComponents<ModifierCombatDamageBlock>())
				{
					if(modBlock.Source is UnitAbilityRuneShield)
					{
						hadDamageBlockModifier = true;
					}
				}
			}

			if(!hadDamageBlockModifier)
			{
				EffectFactory.Create(EffectType.RuneShieldApply, surroundUnit.transform.position, Faction.Daqan);

				EffectBase newEffect = EffectFactory.Create(EffectType.RuneShieldPassive, surroundUnit.transform.position, Faction.Daqan);
				newEffect.transform.parent = surroundUnit.transform;
				_persistentEffects.Add(newEffect);
				neededNewEffect = true;
			}

			// yes, we don't want to add more than one modifier, but we still want to add one here
			// so we control when it goes away (after display).
			ModifierCombatDamageBlock mod = ModifierCombatDamageBlock.Create(surroundUnit, 1, this);
			// The duplicate block is flagged so it neither blocks again nor shows, but it still
			// gets removed along with this ability's modifiers.
			mod.Blocked = hadDamageBlockModifier;
			_appliedModifiers.Add(mod);
			// Removing before adding keeps one subscription even when AddModifiers runs again for
			// the same unit.
			surroundUnit.UnitCombatDone -= ResetModifiers;	//safety to prevent multiple call backs
			surroundUnit.UnitCombatDone += ResetModifiers;
		}

		if(neededNewEffect)
		{
			AudioController.Play(SoundHookID.Ability_RuneShield_Activate);
		}
	}
}

/*
 * Gives the current player's cavalry units that can attack a pursue modifier and an extra attack
 * die until that player's turn ends. CoroutineStartCard picks targets with CanBePlayedOnUnit,
 * applies the modifiers through ApplyToTarget, frames the camera and adds overlays, then hooks
 * PlayerTurnEnd. OnPlayerTurnEnd unhooks itself and removes all added modifiers.
 * DestroyModifierAfterDisplay returns true for every modifier, marking each one to be discarded
 * after it is shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoreCardOverrun : LoreCardBase, 
	ILoreTarget<IEnumerable<UnitController>>, ILorePredetermine, ILoreTargetMultipleUnits, IModifierSource
{
	public LoreCardOverrun():base()
	{
		_typeID = LoreCardID.Daqan_Overrun;
		_playType = LoreCardPlayType.Offensive;
		_phaseIcon = "PhaseCombat";
		this.Cost = 3;
	}

	public override bool DestroyModifierAfterDisplay(ModifierBase mod)
	{
		return true;
	}
	
	public IEnumerable<UnitController> Target
	{
		get;
		set;
	}

	public void ApplyToTarget(IEnumerable<UnitController> target)
	{
		if (target == null)
		{
			return;
		}

		foreach (UnitController unit in target)
		{
			if (unit == null)
			{
				continue;
			}

			// only cavalry can be targeted by this lore card
			if (unit.UnitData.IsDead || !unit.UnitData.HasKeyword(UnitData.UnitKeyword.Cavalry))
			{
				continue;
			}

			// Both modifiers are created with a value of 1: pursue, and one extra die that applies
			// only when the unit attacks. Keeping them in _addedMods lets the turn-end removal
			// find them.
			_addedMods.Add(ModifierCombatPursue.Create(unit, 1, this));
			_addedMods.Add(ModifierCombatDieQuantity.Create(unit, 1, ModifierCombatType.WhenAttacker, this));
		}
	}
	
	public void RemoveFromTarget(IEnumerable<UnitController> target)
	{
		RemoveAllLoreCardEffects();
	}

	public void Reset()
	{
		this.RemoveAllLoreCardEffects();
		// Unlike the other multi-unit cards, Reset here also clears Target.
		this.Target = null;
	}

	public override bool CanLoreCardBePlayed()
	{
		if (!base.CanLoreCardBePlayed())
		{
			return false;
		}

		PhaseAttack currentPhase = GameController.Instance.CurrentPhase as PhaseAttack;
		if (currentPhase == null)
		{
			return false;
		}
		
		List<UnitController> unitsThatCanAttack = currentPhase.FindUnitsThatCanAttack();
		if (unitsThatCanAttack != null)
		{
			if (currentPhase.FindUnitsThatCanAttack().Count <= 0)
			{
				return false;
			}
		}

		// The card is playable only if at least one unit that can attack has the Cavalry keyword.
		foreach (var unit in unitsThatCanAttack)
		{
			if(CanBePlayedOnUnit(unit))
			{
				return true;
			}
		}

		return false;
	}
	
	public override bool PlayCardLocalPlayer()
	{
		// start the visuals for this lore card
		PersistentGameObject.Instance.StartCoroutine(CoroutineStartCard());

		var currentPhase = GameController.Instance.CurrentPhase as PhaseAttack;
		if (currentPhase != null)
		{
			currentPhase.RefreshTargets();
		}
		// The visuals coroutine and RefreshTargets run before the base play logic, the reverse of
		// Assault's order. The returned value comes from the base call alone.
		return base.PlayCardLocalPlayer();
	}

	public override bool IncludeCardInDeckForUnits(IEnumerable<UnitController> playerUnits)
	{
		foreach (var unit in playerUnits)
		{
			// The card enters a deck only when the player owns a cavalry unit, and then the base
			// rules decide.
			if (unit != null && unit.UnitData.HasKeyword(UnitData.UnitKeyword.Cavalry))
			{
				return base.IncludeCardInDeckForUnits(playerUnits);
			}
		}
		return false;
	}
	
	private void OnPlayerTurnEnd(PlayerController endingPlayer)
	{
		GameController.Instance.PlayerTurnEnd -= OnPlayerTurnEnd;
		RemoveAllLoreCardEffects();
	}

	public override bool CanBePlayedOnUnit(UnitController unit)
	{
		// This also requires CanAttack, so cavalry that cannot attack is left out of both the
		// playability check and the targets that get modifiers.
		return unit != null && unit.CanAttack () && unit.UnitData.HasKeyword(UnitData.UnitKeyword.Cavalry);
	}
	
	private IEnumerator CoroutineStartCard()
	{
		IEnumerable<UnitController> allPlayerUnits = GameController.Instance.CurrentPlayer.GetAllUnits();
		List<UnitController> validTargets = new List<UnitController>();
		if (allPlayerUnits != null)
		{
			// apply to all valid player units, units that aren't activated will not show an effect
			foreach (var unitToCheck in allPlayerUnits)
			{
				// CanBePlayedOnUnit already checks cavalry and attack ability, so ApplyToTarget's
				// own checks add only the dead-unit filter.
				if (CanBePlayedOnUnit(unitToCheck))
				{
					validTargets.Add(unitToCheck);
				}
			}
		}

		ApplyToTarget(validTargets);

		// set up a list of target positions for the camera animations
		List<Vector3> targetPositions = new List<Vector3>();
		foreach (var unit in validTargets)
		{
			targetPositions.Add(unit.CurrentHex.transform.position);
		}
		yield return PersistentGameObject.Instance.StartCoroutine(CameraController.Instance.CoroutineFrameBattlefield(targetPositions, 3f));

		// play effect and apply to each unit
		foreach (var validTarget in validTargets)
		{
			// play audio
			AudioController.Play(SoundHookID.LorePower_Daqan_Overrun);
			
			// overlay effect
			EffectFactory.Create(EffectType.Overrun, validTarget.transform.position);

			AddVisualsToTarget(validTarget);
		}
			
		// register to remove the effect at the end of the turn
		GameController.Instance.PlayerTurnEnd += OnPlayerTurnEnd;
		CardComplete();
	}

	public override IEnumerator CoroutineEnemyLoreCardPlayed()
	{
		yield return PersistentGameObject.Instance.StartCoroutine(base.CoroutineEnemyLoreCardPlayed());
		if (_wasCancelled)
		{
			yield break;
		}
		PersistentGameObject.Instance.StartCoroutine(CoroutineStartCard());
	}
	
	
	#region IModifierSource
	string IModifierSource.IconSpriteName { get { return this.IconSpriteName; } }
	string IModifierSource.ModifierTitle { get { return this.ModifierTitle; } }
	string IModifierSource.ModifierDescription { get { return this.ModifierDescription; } }
	#endregion
}

/*
 * Gives the current player's activated archer units line of sight through units and blocking
 * terrain, plus a range modifier, until that player's turn ends. CoroutineStartCard filters for
 * activated ranged units that can attack, applies the modifiers through ApplyToTarget, frames the
 * camera on those units and adds overlays, then hooks PlayerTurnEnd to strip everything. The
 * projectile origins of each modified unit are subscribed so fired arrows get an extra effect.
 * RemoveLoreCardFromTarget unsubscribes them when the modifiers are removed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class LoreCardEnchantedArrows : LoreCardBase, 
	ILoreTarget<IEnumerable<UnitController>>, ILorePredetermine, ILoreTargetMultipleUnits, IModifierSource
{
	private const string kFxKey = "Effect_EnchantedArrows";
	private IEnumerable<UnitController> _target;

	
	public LoreCardEnchantedArrows():base()
	{
		_typeID = LoreCardID.Daqan_EnchantedArrows;
		_playType = LoreCardPlayType.Offensive;
		_phaseIcon = "PhaseCombat";
		this.Cost = 4;
	}
	
	public IEnumerable<UnitController> Target
	{
		get
		{
			return _target;
		}
		set
		{
			_target = value;
		}
	}

	/// <summary>
	/// Units that fail CanBePlayedOnUnit, which also rejects null and dead units, are skipped. Each
	/// remaining unit gets both modifiers recorded in _addedMods and has its projectile events
	/// hooked, so removal can undo both.
	/// </summary>
	public void ApplyToTarget(IEnumerable<UnitController> target)
	{
		if (target == null)
		{
			return;
		}

		foreach (var unit in target)
		{
			// only effect ranged units
			if (!CanBePlayedOnUnit(unit))
			{
				continue;
			}

			if (unit == null)
			{
				DebugBehaviour.Log("Lore Card did not receive unit target");
				continue;
			}
		
			// Add mod to ignore LOS
			_addedMods.Add(ModifierIgnoreLineOfSight.Create(unit, 
			                                                LineOfSightFlags.Units | LineOfSightFlags.BlockingTerrain,
			                                                this));
			
			// Add mod to increase attack distance
			_addedMods.Add(ModifierCombatRange.Create(unit, 20, this));

			RegisterUnitEvents(unit);
		}
	}
	
	public void RemoveFromTarget(IEnumerable<UnitController> target)
	{
		RemoveAllLoreCardEffects();
	}

	public void Reset()
	{
		this.RemoveAllLoreCardEffects();
	}

	public override bool CanLoreCardBePlayed()
	{
		if (!base.CanLoreCardBePlayed())
		{
			return false;
		}

		// must be attack phase
		if (!(GameController.Instance.CurrentPhase is PhaseAttack))
		{
			return false;
		}

		// must have ranged units to target
		PlayerController currentPlayer = GameController.Instance.CurrentPlayer;
		HashSet<UnitController> activatedUnits = currentPlayer.GetActivatedUnits();
		if (activatedUnits != null)
		{
			foreach(var unit in activatedUnits)
			{
				// Returns true as soon as one activated unit can attack and has the Archer
				// keyword.
				if (unit.CanAttack() && CanBePlayedOnUnit(unit))
				{
					return true;
				}
			}
		}

		// no ranged units to target
		return false;
	}

	public override bool IncludeCardInDeckForUnits(IEnumerable<UnitController> playerUnits)
	{
		// The deck filter looks at IsRanged, while play checks the Archer keyword. With no ranged
		// unit the card is left out and the base is not consulted.
		foreach (var unit in playerUnits)
		{
			if (unit != null && unit.UnitData.IsRanged)
			{
				return base.IncludeCardInDeckForUnits(playerUnits);
			}
		}
		return false;
	}
	
	public override bool PlayCardLocalPlayer()
	{
		if (!base.PlayCardLocalPlayer())
		{
			return false;
		}
		
		// start the visuals for this lore card
		PersistentGameObject.Instance.StartCoroutine(CoroutineStartCard());
		
		// update the attack phase so that ranged units without LOS to targets can attack
		var currentPhase = GameController.Instance.CurrentPhase as PhaseAttack;
		if (currentPhase != null)
		{
			currentPhase.RefreshTargets();
		}
		return true;
	}

	public override void RemoveLoreCardFromTarget(IModifierTarget target)
	{
		base.RemoveLoreCardFromTarget(target);
		// Projectile handlers are dropped together with the modifiers, so later shots from that
		// unit get no arrow effect.
		UnregisterUnitEvents(target as UnitController);
	}

	protected void RegisterUnitEvents(UnitController unit)
	{
		if (unit == null)
		{
			return;
		}

		// Passing true includes inactive child objects, so origins that are disabled at this
		// moment are still hooked.
		ProjectileOrigin[] origins = unit.GetComponentsInChildren<ProjectileOrigin>(true);
		foreach (var origin in origins)
		{
			origin.FiredProjectile += OnUnitFiredArrow;
		}
	}

	protected void UnregisterUnitEvents(UnitController unit)
	{
		ProjectileOrigin[] origins = unit.GetComponentsInChildren<ProjectileOrigin>(true);
		foreach (var origin in origins)
		{
			origin.FiredProjectile -= OnUnitFiredArrow;
		}
	}

	protected void OnUnitFiredArrow(Projectile arrow)
	{
		// create an effect, parented to the unit to follow them as they move
		EffectBase arrowFx = EffectFactory.Create(EffectType.EnchantedArrowAttack);
		// The new effect is linked to the fired arrow's game object through ParentObject.
		FENVIBEXTools.ParentObject(arrow.gameObject, arrowFx.gameObject);
	}
	
	protected void OnPlayerTurnEnd(PlayerController endingPlayer)
	{
		GameController.Instance.PlayerTurnEnd -= OnPlayerTurnEnd;
		RemoveAllLoreCardEffects();
	}
	
	protected IEnumerator CoroutineStartCard()
	{
		HashSet<UnitController> allUnits = GameController.Instance.CurrentPlayer.GetAllUnits();
		if (allUnits != null)
		{
			// get all ranged units that can attack
			IEnumerable<UnitController> allValidUnits = allUnits.Where(unit => unit.IsActivated && unit.CanAttack() && unit.UnitData.IsRanged);

			// add the mods and visuals
			ApplyToTarget(allValidUnits);

			// set up a list of target positions for the camera animations
			List<Vector3> targetPositions = new List<Vector3>();
			foreach (var unit in allValidUnits)
			{
				targetPositions.Add(unit.CurrentHex.transform.position);
			}
			// The camera framing of all target hexes is awaited before the per-unit sound and
			// overlays start.
			yield return PersistentGameObject.Instance.StartCoroutine(CameraController.Instance.CoroutineFrameBattlefield(targetPositions, 3f));

			// play effect and apply to each unit
			foreach (UnitController unitToCheck in allValidUnits)
			{
				// play sound
				AudioController.Play(SoundHookID.LorePower_Daqan_EnchantedArrows);
	
				// overlay FX
				EffectFactory.Create(EffectType.EnchantedArrow, unitToCheck.transform.position);
				
				AddVisualsToTarget(unitToCheck);
			}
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
		// Unlike Assault and Overrun, the enemy path waits for CoroutineStartCard to finish.
		yield return PersistentGameObject.Instance.StartCoroutine(CoroutineStartCard());
	}

	public override bool CanBePlayedOnUnit(UnitController target)
	{
		// Requires a live unit with the Archer keyword. Activation and ability to attack are
		// checked separately by the callers.
		return target != null && !target.UnitData.IsDead && target.UnitData.HasKeyword(UnitData.UnitKeyword.Archer);
	}
	
	#region IModifierSource
	string IModifierSource.IconSpriteName { get { return this.IconSpriteName; } }
	string IModifierSource.ModifierTitle { get { return this.ModifierTitle; } }
	string IModifierSource.ModifierDescription { get { return this.ModifierDescription; } }
	#endregion
}

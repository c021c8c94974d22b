/*
 * Lets the current player pick a friendly unit and push every adjacent enemy back along a one-hex
 * retreat path. LoreCardSelectUnitBase drives the selection. GetSelectableUnits limits picks to
 * units that have at least one pushable neighbour, UnitPending highlights the ring of neighbour
 * hexes, and CoroutinePerformLoreCardOnSelection runs the camera, sound and retreat moves before
 * calling EndUtility. For the AI, CalculateBestScore has the base score each candidate with
 * CalculateScore, which moves the enemies temporarily, compares hex scores and then restores them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoreCardBattleCry : LoreCardSelectUnitBase, ILoreAdhoc
{
	public LoreCardBattleCry():base()
	{
		_typeID = LoreCardID.Daqan_BattleCry;
		_playType = LoreCardPlayType.Offensive;
		_phaseIcon = "PhaseCombat";
		_fxTextKey = "Effect_Battlecry";
		this.Cost = 4;
	}
	
	#region ILoreAdhoc
	public float CalculateBestScore ()
	{
		UnitController bestTarget;
		// The chosen unit is stored in Target, so a later play uses the same unit the score was
		// computed for.
		float bestScore = GetBestScoreTargetPairAI(CalculateScore, out bestTarget);
		this.Target = bestTarget;
		return bestScore;
	}
	#endregion
	
	protected override HashSet<UnitController> GetSelectableUnits()
	{
		HashSet<UnitController> selectableUnits = new HashSet<UnitController>();
		HashSet<UnitController> allFriendlyUnits = GameController.Instance.CurrentPlayer.GetAllUnits();
		if (allFriendlyUnits != null)
		{
			// This list is reused for every unit and cleared first. Selectable units are recorded
			// through the predicate's side effect on selectableUnits, not through this list.
			ICollection<HexController> hexesToCheck = new List<HexController>();
			List<AStarNode> retreatPath = null;
			foreach(var unitToCheck in allFriendlyUnits)
			{
				if (unitToCheck.CurrentHex == null || unitToCheck.UnitData.IsDead)
				{
					continue;
				}

				hexesToCheck.Clear();
				PlayerController curPlayer = GameController.Instance.CurrentPlayer;
				HexBoard.AddNeighborHexes(unitToCheck.CurrentHex, 1, hexesToCheck, (hex) => {
					UnitController curUnit = hex.Data.CurrentUnit;
					// A neighbour counts only if it belongs to another player, has no
					// ModifierCombatNoRetreatMovement and is not an NPC. A retreat path of one
					// node or fewer gives no push, so that neighbour does not make the unit
					// selectable.
					if (curUnit != null 
					    && curUnit.UnitData.PlayerID != curPlayer.Data.ID
					    && !curUnit.HasModifier<ModifierCombatNoRetreatMovement>()
					    && !curUnit.UnitData.IsNPC)
					{
						retreatPath = RetreatLogic.Instance.GetRetreatPath(hex, unitToCheck.CurrentHex, 1, curPlayer.Data.ID);
						if (retreatPath.Count > 1)
						{
							selectableUnits.Add(unitToCheck);
							return true;
						}
					}
					return false;
				});
			}
		}
		return selectableUnits;
	}

	protected override void UnitPending(UnitController newSelection)
	{
		base.UnitPending(newSelection);

		// show overlay of hexes that would be affected
		if (newSelection != null)
		{
			HashSet<HexController> affectedHexes = HexBoard.GetNeighborHexes(newSelection.CurrentHex, 1);
			// don't put a highlight on the unit itself
			affectedHexes.Remove(newSelection.CurrentHex);
			HexBoard.SetHighlights(affectedHexes, HexBoard.HexHighlightType.Attack);
		}
	}

	public override bool CanLoreCardBePlayed()
	{
		if (!base.CanLoreCardBePlayed())
		{
			return false;
		}

		if (!(GameController.Instance.CurrentPhase is PhaseAttack) && !(GameController.Instance.CurrentPhase is PhaseMobility))
		{
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// Re-evaluates whether the card can be played after a unit moves.
	/// </summary>
	protected void OnUnitMoved(UnitController movedUnit)
	{
		CheckPlayability();
	}

	protected HashSet<HexController> GetNeighborEnemyHexes(HexController sourceHex)
	{
		if (sourceHex == null)
		{
			return null;
		}

		UnitController unitOnSourceHex = sourceHex.Data.CurrentUnit;
		if (unitOnSourceHex == null)
		{
			return null;
		}

		// Returns the neighbouring hexes that hold a unit of a different player from the unit on
		// sourceHex. NPCs and no-retreat modifiers are not filtered here, so callers must handle
		// them. Returns null when sourceHex or its unit is missing.
		return HexBoard.GetNeighborHexes(sourceHex, 1, hex => {
			// check for enemy units
			UnitController curUnit = hex.Data.CurrentUnit;
			if (curUnit != null 
			    && curUnit.UnitData.PlayerID != unitOnSourceHex.UnitData.PlayerID)
			{
				return true;
			}
			return false;
		});
	}
	
	protected override IEnumerator CoroutinePerformLoreCardOnSelection(List<UnitController> targetedUnits)
	{
		// Input stays disabled through every camera move and retreat in the loop below.
		InteractionManager.Instance.SetInputEnabled(false);
		HashSet<HexController> neighborEnemyHexes = null;
		
		foreach (var unitToCheck in targetedUnits)
		{
			yield return PersistentGameObject.Instance.StartCoroutine(CameraController.Instance.CoroutineAnimateFocusWorldPositionTo(unitToCheck.transform.position, 0.85f));

			// camera shake
			CameraController.Instance.ShakeCamera(0.1f, 0.2f);
			
			// play sound
			AudioController.Play(SoundHookID.LorePower_Daqan_BattleCry);
			
			// effect
			EffectFactory.Create(EffectType.BattleCry, unitToCheck.transform.position);
			yield return new WaitForSeconds(0.3f);
			
			// retreat the units for all the enemies near this unit
			neighborEnemyHexes = GetNeighborEnemyHexes(unitToCheck.CurrentHex);
			if (neighborEnemyHexes != null)
			{
				foreach (var occupiedHex in neighborEnemyHexes)
				{
					UnitController unitToRetreat = occupiedHex.Data.CurrentUnit;
					if (unitToRetreat == null || unitToRetreat.UnitData.IsNPC)
					{
						continue;
					}

					List<AStarNode> retreatPath = RetreatLogic.Instance.GetRetreatPath(occupiedHex, unitToCheck.CurrentHex, 1, GameController.Instance.CurrentPlayer.Data.ID);
					// may not have a valid retreat path
					// this should have already been checked, but is a last resort check
					if (retreatPath.Count <= 1)
					{
						continue;
					}

					// The code waits for the move coroutine and then for IsMoving to clear, so
					// enemies retreat one at a time.
					yield return PersistentGameObject.Instance.StartCoroutine(unitToRetreat.CoroutineMoveUnit(retreatPath));
					while (unitToRetreat.IsMoving)
					{
						yield return null;
					}
				}
			}
		}
		
		this.EndUtility();
	}
	
	protected float CalculateScore(UnitController target)
	{
		UnitController targetUnit = target;
		if (targetUnit == null)
		{
			return float.MinValue;
		}

		// get all units that will be moved (this is the same check performed when the lore card is activated)
		HexController sourceHex = targetUnit.CurrentHex;
		// This uses the same neighbour set as the real play, but without NPC or no-retreat
		// filtering. A unit with no enemy neighbours scores 0.
		HashSet<HexController> neighborEnemyHexes = GetNeighborEnemyHexes(sourceHex);
		if (neighborEnemyHexes == null || neighborEnemyHexes.Count == 0)
		{
			return 0;
		}

		// get the score of the current hexes (before we move anything)
		float sourceHexScore = AIBaseLogic.GetHexScoreForUnit(targetUnit, sourceHex);
		float origEnemyScore = 0;
		Dictionary<UnitController,HexController> origUnitsToHex = new Dictionary<UnitController, HexController>();
		foreach(var hex in neighborEnemyHexes)
		{
			origUnitsToHex.Add(hex.Data.CurrentUnit, hex);
			origEnemyScore += AIBaseLogic.GetHexScoreForUnit(hex.Data.CurrentUnit, hex);
		}

		// move the neighbors back as units
		List<HexController> movedEnemyHexes = new List<HexController>();
		HexController retreatHex = null;
		int deltaX, deltaZ;
		foreach(var hex in neighborEnemyHexes)
		{
			// Each enemy's destination is its coordinates plus the retreat delta, not a full
			// retreat path. If that hex is missing or cannot hold the unit, the enemy is scored
			// where it stands.
			RetreatLogic.GetHexDelta(hex, sourceHex, out deltaX, out deltaZ, targetUnit.UnitData.PlayerID);
			retreatHex = HexBoard.GetHex(hex.Data.CoordinateX + deltaX, hex.Data.CoordinateZ + deltaZ);
			if (retreatHex == null || !retreatHex.CanUnitOccupy(hex.Data.CurrentUnit))
			{
				//can't move here, leaving it in the spot it was originally
				movedEnemyHexes.Add(hex);
				continue;
			}
			
			// sync the retreating unit position
			hex.Data.CurrentUnit.SyncToHex(retreatHex);
			movedEnemyHexes.Add(retreatHex);
		}

		// get the new move score, reset all the units
		float movedEnemyScore = 0;
		foreach(var hex in movedEnemyHexes)
		{
			movedEnemyScore += AIBaseLogic.GetHexScoreForUnit(hex.Data.CurrentUnit, hex);
		}

		// reset the actual units to their starting positions
		float sourceHexScoreMoved = AIBaseLogic.GetHexScoreForUnit(targetUnit, sourceHex);
		foreach(var pair in origUnitsToHex)
		{
			pair.Key.SyncToHex(pair.Value);
		}

		// Example: the enemies score 10 before the push and 6 after, and the target's hex scores 4
		// before and 5 after, which gives (10 - 6) + (5 - 4) = 5. A higher result means the push
		// costs the enemies more and helps the target more.
		float myScore = (origEnemyScore - movedEnemyScore) + (sourceHexScoreMoved - sourceHexScore);
		return myScore;
	}

	void ILoreAdhoc.Reset ()
	{
		Reset ();
	}
}

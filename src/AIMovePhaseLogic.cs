/*
 * Carries out the orders the command phase stored in AIBaseLogic.CurrentOrders. Every unit's
 * counter of turns without an order is raised, and ordered units are reset to zero and moved to
 * their planned hexes. After that, each auto-activated automaton unit is moved to the hex its win
 * condition picks for it. CoroutineMoveUnitToHex finds a path within the unit's movement, or asks
 * the win condition for a new destination when the planned one can no longer be reached.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class AIMovePhaseLogic {
	public static IEnumerator CoroutinePerformPhase() {
		if (AIBaseLogic.CurrentOrders == null || AIBaseLogic.CurrentOrders.AllOrders == null) {
			DebugBehaviour.LogWarning("No orders for AI");
			yield break;
		}

		PhaseMove currentPhase = GameController.Instance.CurrentPhase as PhaseMove;
		if (currentPhase == null) {
			DebugBehaviour.LogWarning("Trying to run AI Move logic in incorrect phase.");
			yield break;
		}

		PlayerController currentPlayer = GameController.Instance.CurrentPlayer;
		if (currentPlayer == null) {
			yield break;
		}

		// Every unit's counter goes up before the ordered units are set back to zero, so the count
		// only grows for units left without an order.
		IEnumerable<UnitController> allUnits = GameController.Instance.CurrentPlayer.GetAllUnits();
		if (allUnits != null) {
			foreach (UnitController unit in allUnits) {
				unit.TurnsWithoutOrder++;
			}
		}

		AIOrders result = AIBaseLogic.CurrentOrders;
		foreach (AIOrders.UnitOrderAI plannedOrder in result.AllOrders) {
			plannedOrder.UnitToMove.SetUnitSelected(true);
			plannedOrder.UnitToMove.TurnsWithoutOrder = 0;
			UnitActivation activation = plannedOrder.UnitToMove.Activation;
			// A unit already on its target skips the lore targeting and the move, but is still
			// selected and its counter still reset.
			if (activation != null && plannedOrder.UnitToMove.CurrentHex != plannedOrder.HexToMoveTo) {
				yield return PersistentGameObject.Instance.StartCoroutine(currentPhase.CoroutineTryPlannedTargetLoreCard(plannedOrder.UnitToMove));
				yield return PersistentGameObject.Instance.StartCoroutine(CoroutineMoveUnitToHex(plannedOrder.UnitToMove, plannedOrder.HexToMoveTo));
				yield return new WaitForSeconds(0.5f);
			}
		}

		UnitAbilityAutomaton automatonAbility = null;
		WinConditionBase wcForPlayer = GameController.Instance.CurrentMission.GetWinConditionForPlayerID(currentPlayer.Data.ID);
		if (wcForPlayer == null) {
			yield break;
		}

		List<UnitController> tempList = new List<UnitController>(1);
		AIOrders.UnitOrderAI automatedOrder = null;
		// Automaton units are scored one at a time, with the reused one-item list as the only
		// candidate.
		foreach (UnitController unit in allUnits) {
			automatonAbility = unit.GetComponent<UnitAbilityAutomaton>();
			if (automatonAbility == null || !automatonAbility.AutoActivated) {
				continue;
			}

			tempList.Clear();
			tempList.Add(unit);
			automatedOrder = null;

			yield return PersistentGameObject.Instance.StartCoroutine(wcForPlayer.CoroutineGetBestUnit(
				tempList,
				null,
				(AIOrders.UnitOrderAI order) => {
					automatedOrder = order;
				}));

			if (automatedOrder != null) {
				yield return PersistentGameObject.Instance.StartCoroutine(CoroutineMoveUnitToHex(automatedOrder.UnitToMove, automatedOrder.HexToMoveTo));
				yield return new WaitForSeconds(0.5f);
			}
		}
	}

	public static IEnumerator CoroutineMoveUnitToHex(UnitController unitComp, HexController hexDestination) {
		ModifierMovement animationOverride = null;
		if (animationOverride != null) {
			UnitActivation activation = unitComp.Activation;
			if (activation != null) {
				activation.MovedDuringMovementPhase = unitComp.CurrentHex != hexDestination;
			}

			yield return PersistentGameObject.Instance.StartCoroutine(animationOverride.CoroutineShowMovement(unitComp, hexDestination));
		}
		else {

			// Units that ignore movement rules may enter any enterable hex within their movement
			// value; other units are limited to their normal potential move hexes.
			bool canIgnoreMovementRules = unitComp.CanIgnoreMovementRules();
			HashSet<HexController> unitMovementHexes = null;
			if (canIgnoreMovementRules) {
				unitMovementHexes = HexBoard.GetNeighborHexes(unitComp.CurrentHex, unitComp.GetMovementValue(), (hex) => {
					return hex != null && hex.CanUnitEnter(unitComp);
				});
			}
			else {
				unitMovementHexes = MovementLogic.GetPotentialMoveHexesForUnit(unitComp, unitComp.CurrentHex, unitComp.GetMovementValue());
			}

			List<AStarNode> newPath = MovementLogic.GetPathFromHexToHex(unitComp.CurrentHex, hexDestination, unitMovementHexes, canIgnoreMovementRules);
			yield return null;
			// With no path, the win condition picks a new hex for this unit alone, and the method
			// calls itself again with that destination.
			if (newPath == null || newPath.Count == 0) {
				DebugBehaviour.Log(string.Format("{0} trying to go from {1} to {2}", unitComp, unitComp.CurrentHex, hexDestination));
				DebugBehaviour.Log("Can no longer reach planned destination with unit, calculating new destination");

				int playerId = GameController.Instance.CurrentPlayer.Data.ID;
				WinConditionBase wcForPlayer = GameController.Instance.CurrentMission.GetWinConditionForPlayerID(playerId);
				if (wcForPlayer == null) {
					// No need to return this as a result, we're already in a coroutine
					DebugBehaviour.LogError("Unable to find win condition for player");
					yield break;
				}

				HexController newDestinationHex = null;
				yield return PersistentGameObject.Instance.StartCoroutine(
					wcForPlayer.CoroutineGetBestUnit(
						new HashSet<UnitController>() { unitComp },
						null,
						(AIOrders.UnitOrderAI unitAI) => {
							newDestinationHex = unitAI.HexToMoveTo;
						}
					)
				);

				yield return PersistentGameObject.Instance.StartCoroutine(CoroutineMoveUnitToHex(unitComp, newDestinationHex));
				yield break;
			}

			UnitActivation activation = unitComp.Activation;
			if (activation != null) {
				// Set true only when the destination differs from the hex the unit is on.
				activation.MovedDuringMovementPhase = unitComp.CurrentHex != hexDestination;
			}

			yield return PersistentGameObject.Instance.StartCoroutine(CameraController.Instance.CoroutineAnimateFocusWorldPositionTo(unitComp.transform.position, 0.7f));
			// The camera tracks the unit while it moves, but only the movement is awaited.
			Coroutine moveEnumerator = PersistentGameObject.Instance.StartCoroutine(unitComp.CoroutineMoveUnit(newPath));
			PersistentGameObject.Instance.StartCoroutine(CameraController.Instance.CoroutineTrackUnit(unitComp));
			yield return moveEnumerator;
		}
	}
}

/*
 * For each activated unit, picks the reachable hex with the highest score unless the unit will
 * already score from where it stands, and moves it there through AIMovePhaseLogic.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class AIMobilityPhaseLogic {
	public static IEnumerator CoroutinePerformPhase(IEnumerable<UnitController> activatedUnits) {
		foreach (UnitController unit in activatedUnits) {
			float bestScore = float.MinValue;
			float curScore = float.MinValue;
			HexController bestHex = null;

			if (!AIBaseLogic.WillScoreThisTurn(unit.CurrentHex, unit)) {
				foreach (HexController reachableHex in MovementLogic.GetPotentialMoveHexesForUnit(unit, unit.CurrentHex, PhaseMobility.GetMobilityLevelForUnit(unit))) {
					curScore = AIBaseLogic.GetHexScoreForUnit(unit, reachableHex);
					if (curScore > bestScore) {
						bestScore = curScore;
						bestHex = reachableHex;
					}
				}
			}
			else {
				bestHex = unit.CurrentHex;
			}

			// With no reachable hex, the unit stays on its current hex.
			if (bestHex == null) {
				bestHex = unit.CurrentHex;
			}

			yield return PersistentGameObject.Instance.StartCoroutine(AIMovePhaseLogic.CoroutineMoveUnitToHex(unit, bestHex));
		}
	}
}

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract partial class WinConditionBase
{
  /// <summary>
  /// Finds the single best order among the units: every hex a unit can reach this turn, its own
  /// hex included, is scored through EvaluateReachableHexes and the highest score wins (the first
  /// found keeps a tie). With a lore card, the card's effect is put on the units it would reach
  /// while they are scored and taken off again, so the scores show what the card adds; a
  /// single-unit card is then aimed at the chosen unit when the card took part in that order.
  /// One unit is scored per frame. The callback gets null when no unit has a hex to go to.
  /// </summary>
  public IEnumerator CoroutineGetBestUnit(
    IEnumerable<UnitController> activateableUnits,
    LoreCardBase modifyingLoreCard,
    Action<AIOrders.UnitOrderAI> finishedDelegate)
  {
    // Copied first: the caller's collection may be a lazy query over sets that change while this
    // runs over several frames.
    List<UnitController> units = new List<UnitController>(activateableUnits);
    ILoreTargetSingleUnit singleUnitCard = modifyingLoreCard as ILoreTargetSingleUnit;
    ILoreTargetMultipleUnits multiUnitCard = modifyingLoreCard as ILoreTargetMultipleUnits;
    List<UnitController> multiUnitTargets = null;
    if (multiUnitCard != null && multiUnitCard.Target != null)
    {
      multiUnitTargets = new List<UnitController>(multiUnitCard.Target);
      multiUnitCard.ApplyToTarget(multiUnitTargets);
    }

    AIOrders.UnitOrderAI bestOrder = null;
    foreach (UnitController unit in units)
    {
      if (unit == null || unit.UnitData.IsDead)
        continue;
      bool isModified = multiUnitTargets != null ? multiUnitTargets.Contains(unit) : singleUnitCard != null && modifyingLoreCard.CanBePlayedOnUnit(unit);
      if (singleUnitCard != null && isModified)
        singleUnitCard.ApplyToTarget(unit);
      HashSet<HexController> reachableHexes = MovementLogic.GetPotentialMoveHexesForUnit(unit, unit.CurrentHex, unit.GetMovementValue());
      if (reachableHexes != null)
      {
        EvaluateReachableHexes(unit, reachableHexes, (score, hex, numTargets) =>
        {
          if (bestOrder != null && score <= bestOrder.Score)
            return;
          bestOrder = new AIOrders.UnitOrderAI()
          {
            UnitToMove = unit,
            HexToMoveTo = hex,
            Score = score,
            EstimatedNumTargets = numTargets,
            IsModifiedByLoreCard = isModified
          };
        });
      }
      if (singleUnitCard != null && isModified)
        singleUnitCard.RemoveFromTarget(unit);
      // The removed modifiers are destroyed at the end of this frame, before the next unit is
      // scored.
      yield return null;
    }

    if (multiUnitTargets != null)
      multiUnitCard.RemoveFromTarget(multiUnitTargets);
    if (singleUnitCard != null && bestOrder != null && bestOrder.IsModifiedByLoreCard)
      singleUnitCard.Target = bestOrder.UnitToMove;
    finishedDelegate(bestOrder);
  }
}

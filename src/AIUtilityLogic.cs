/*
 * Picks where a unit ends up after combat, using the win condition for the unit's player.
 * Advancing moves into the evacuated hex only if ShouldAdvance allows it. Pursuing takes the
 * highest-scoring movable hex that ShouldAdvance allows. Either way the unit's current hex is the
 * fallback.
 */
using System.Collections.Generic;
using UnityEngine;
public static class AIUtilityLogic {
    public static HexController PerformAdvance(UnitController unitAdvancing, HexController evacuatedHex)
    {
        var shouldAdv = GameController.Instance.CurrentMission.GetWinConditionForPlayerID(unitAdvancing.UnitData.PlayerID).ShouldAdvance(unitAdvancing, evacuatedHex);
        return shouldAdv ? evacuatedHex : unitAdvancing.CurrentHex;
    }

    public static HexController PerformPursue(UnitController unitAdvancing, IEnumerable<HexController> moveableHexes)
    {
        var bestScore = float.MinValue;
        var hexScore = float.MinValue;
        HexController bestHex = null;

        var winCondition = GameController.Instance.CurrentMission.GetWinConditionForPlayerID(unitAdvancing.UnitData.PlayerID);

        // The search is skipped when the unit will already score this turn from its current hex,
        // so the unit stays where it is.
        if (!AIBaseLogic.WillScoreThisTurn(unitAdvancing.CurrentHex,unitAdvancing))
        {
            foreach (var moveHex in moveableHexes)
            {
                if (!winCondition.ShouldAdvance(unitAdvancing, moveHex))
                {
                    continue;
                }

                hexScore = AIBaseLogic.GetHexScoreForUnit(unitAdvancing, moveHex);

                // A strict greater-than keeps the earliest hex on ties. A hex scoring exactly
                // float.MinValue is never picked.
                if (hexScore > bestScore)
                {
                    bestScore = hexScore;
                    bestHex = moveHex;
                }
            }
        }
        
        // Reached when moveableHexes is empty, when no hex passes ShouldAdvance, or when the
        // search was skipped.
        if(bestHex == null)
        {
            bestHex = unitAdvancing.CurrentHex;
        }
        return bestHex;
    }
}

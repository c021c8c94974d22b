/*
 * Sets a goal of eliminating the opponent: every opponent unit's current hex is a goal hex,
 * recomputed on each distance-map update since the units move. Goal hexes take a fixed weight of
 * 0.5. After a hex is vacated, only melee units advance, and only when the vacated hex scores at
 * least as well for them as their own.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

public class WinConditionDeathmatch : WinConditionBase
{
    public WinConditionDeathmatch(XElement xmlElement) : base(xmlElement) {}
    protected override IList<HexController> FindGoalHexes()
    {
        var goalHexes = new List<HexController>();

        var enemyUnits = _opponent.GetAllUnits();
        if (enemyUnits != null)
        {
            goalHexes.AddRangeSafe(enemyUnits.Select(unit => unit.CurrentHex));
        }
        return goalHexes;
    }

    public override float GetHexWeight(HexController hex)
    {
        if (IsGoalHex(hex))
        {
            return 0.5f;
        }
        else
        {
            return base.GetHexWeight(hex);
        }
    }

    public override bool ShouldAdvance(UnitController unit, HexController evacuatedHex)
    {
        if (unit.UnitData.IsRanged) return false;

        float currentHexScore = AIBaseLogic.GetHexScoreForUnit(unit, unit.CurrentHex);
        float evacuatedHexScore = AIBaseLogic.GetHexScoreForUnit(unit, evacuatedHex);
        // Equal scores count as advancing.
        return evacuatedHexScore >= currentHexScore;
    }

    protected override bool NeedToUpdateDistanceMaps()
    {
        return true;
    }
}

/*
 * Handles a mission won by killing the opponent units that start on assassination hexes.
 * InitializeWinCondition lists those units once. While any target is alive, FindGoalHexes points
 * the AI at their current hexes, and each reported opponent death updates the kill count and the
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

public class WinConditionAssassination : WinConditionBase
{
    protected int _confirmedKills;
    protected List<UnitController> _targets;

    public WinConditionAssassination(XElement xmlElement) : base(xmlElement)
    {
    }

    public override void InitializeWinCondition(PlayerController player, PlayerController opponent)
    {
        // Only opponent units standing on a MissionHexAssassination hex at setup become targets.
        _targets =
            new List<UnitController>(
                HexBoard.GetHexes(hex => 
                    hex != null && 
                    ContainsUnitWithPlayerId(hex, opponent.Data.ID) &&
                    hex.HasComponent<MissionHexAssassination>())
                    .Select(hex => hex.Data.CurrentUnit));

        if (_targets == null || _targets.Count == 0)
        {
            DebugBehaviour.LogError("Unable to find Assassination target hexes");
        }

        base.InitializeWinCondition(player, opponent);
    }

    protected override IList<HexController> FindGoalHexes()
    {
        if (!HasTargetsLeft())
        {
            return null;
        }

        // Returns the current hex of every unit still in the list.
        return new List<HexController>(_targets.Select(unit => unit.CurrentHex));
    }

    protected bool HasTargetsLeft()
    {
        return GetRemainingTargets() > 0;
    }

    protected int GetRemainingTargets()
    {
        if (_targets == null)
        {
            return 0;
        }

        // Null entries and units marked dead are not counted. For example, three listed targets
        // with one dead give 2.
        IEnumerable<UnitController> remainingTargets =
            _targets.Where(unit => unit != null && !unit.UnitData.IsDead);

        if (remainingTargets == null)
        {
            return 0;
        }

        return remainingTargets.Count();
    }

    protected override void OnOpponentUnitDied(UnitController target)
    {
        if (target == null)
        {
            DebugBehaviour.LogWarning("Null unit died");
        }
        // Counts every reported opponent death; Remove leaves the list unchanged when the unit was
        // not a target.
        _confirmedKills++;
        _targets.Remove(target);

        base.OnOpponentUnitDied(target);
    }

    protected override bool NeedToUpdateDistanceMaps()
    {
        return true;
    }
}

/*
 * Keeps the player's score equal to the current HP of the unit on the assassination hex, with that
 * unit's MaxHP as the scoreboard pip count. The unit's health and destruction events drive the
 * updates.
 */
using System.Xml.Linq;
using System.Linq;

public class WinConditionAssassinationDefend : WinConditionDeathmatch
{
    protected UnitController _assassinationTarget;

    public WinConditionAssassinationDefend(XElement xmlElement)
        : base(xmlElement)
    {
    }

    public override void InitializeWinCondition(PlayerController player, PlayerController opponent)
    {
        base.InitializeWinCondition(player, opponent);

        if (_scoreboardData != null)
        {
            // Matches units of either side, and the first match becomes the target. Without
            // scoreboard data, no target is looked up at all.
            var units = UnitManager.FindUnits(unit => unit != null && unit.CurrentHex != null && unit.CurrentHex.HasComponent<MissionHexAssassination>());
            if (units != null)
            {
                _assassinationTarget = units.FirstOrDefault();
            }

            if (_assassinationTarget != null)
            {
                _scoreboardData.NumPips = _assassinationTarget.UnitData.MaxHP;
                _assassinationTarget.UnitHealthChanged += OnTargetHealthChanged;
                _assassinationTarget.UnitWillBeDestroyed += OnTargetWillBeDestroyed;
                // Sets the score before any health event fires.
                OnTargetHealthChanged(_assassinationTarget);
            }            
        }
    }

    protected void OnTargetHealthChanged(UnitController unit)
    {
        // Reads the stored target rather than the event argument.
        _player.Data.Score = _assassinationTarget.UnitData.CurrentHP;
        GameUIManager.Instance.UpdateScoreForPlayer(_player);
    }

    protected void OnTargetWillBeDestroyed(UnitController unit)
    {
        _assassinationTarget.UnitHealthChanged -= OnTargetHealthChanged;
        _assassinationTarget.UnitWillBeDestroyed -= OnTargetWillBeDestroyed;
    }
}

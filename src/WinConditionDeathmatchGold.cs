/*
 * Extends the deathmatch with a gold score. Each opponent unit death adds that unit type's cost,
 * as priced by its owning player, to a running total. The total is shown on this player's
 * scoreboard before the base death handling runs.
 */
using System.Xml.Linq;

public class WinConditionDeathmatchGold : WinConditionDeathmatch
{
    private int _goldScore;
    public WinConditionDeathmatchGold(XElement element) : base(element){}

    public override void InitializeWinCondition(PlayerController player, PlayerController opponent)
    {
        base.InitializeWinCondition(player, opponent);

        // Scoring is registered for both this player and the opponent, and both scoreboards start
        // at 0.
        _bitShiftedPlayerIdToScoreOn = BitShiftPlayerId(player.Data.ID) | BitShiftPlayerId(opponent.Data.ID);

        var gameUI = GameUIManager.Instance;
        gameUI.PlayerArea.Scoreboard.ShowScoreboardLabelWithValue(0);
        gameUI.EnemyArea.Scoreboard.ShowScoreboardLabelWithValue(0);
    }

    protected override void OnOpponentUnitDied(UnitController target)
    {
        if (target == null) return;

        var targetPlayer = GameController.Instance.GetPlayerForID(target.UnitData.PlayerID);
        if (targetPlayer == null) return;
        
        int costOfUnit = targetPlayer.GetCostOfUnitType(target.UnitData.UnitID);
        _goldScore += costOfUnit;

        var gameUI = GameUIManager.Instance;
        // The area whose Model is this player gets the total; otherwise the enemy area does.
        var playerArea = gameUI.PlayerArea.Model == _player ? gameUI.PlayerArea : gameUI.EnemyArea;
        var scoreboard = playerArea.Scoreboard;
        if(scoreboard != null)
            scoreboard.ShowScoreboardLabelWithValue(_goldScore);
        
        base.OnOpponentUnitDied(target);
    }
}

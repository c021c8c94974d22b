/// <summary>
/// The win condition's verdict, asked by GameController.CheckGameOver for both players.
/// </summary>
public abstract partial class WinConditionBase
{
  /// <summary>
  /// Whether this condition's player has won, and how: the opponent has no unit left (a gold
  /// deathmatch's own result); the goals that run out (the assassin's targets, the caravan) are
  /// gone; a timed condition (one that is won by holding out) has reached its round limit; any
  /// other, the victory points too (whose round limit is set as high as it goes), has its point
  /// goal (PointGoal, else the scoreboard's pips) reached by the player's score.
  /// </summary>
  public bool HasPlayerWon(out GameResult.GameOverID reason)
  {
    reason = GameResult.GameOverID.GameOver_Invalid;
    if (_player == null || _opponent == null)
      return false;
    if (_opponent.UnitCount == 0)
    {
      // The gold deathmatch is won this way alone, and names its own result.
      reason = this is WinConditionDeathmatchGold ? GameResult.GameOverID.GameOver_Deathmatch_Gold : GameResult.GameOverID.GameOver_Units_Eliminated;
      return true;
    }
    if (this is WinConditionAssassination || this is WinConditionCaravanOffense)
    {
      System.Collections.Generic.IList<HexController> goals = FindGoalHexes();
      if (goals == null || goals.Count == 0)
      {
        reason = GetGoalReachedResult();
        return true;
      }
    }
    if (IsTimedGame() && _roundLimit != int.MaxValue)
    {
      if (!ExceededRoundLimit())
        return false;
      reason = GameResult.GameOverID.GameOver_Round_Limit_Exceeded;
      return true;
    }
    int goal = PointGoal > 0 ? PointGoal : (_scoreboardData != null ? _scoreboardData.NumPips : -1);
    if (goal <= 0 || _player.Data.Score < goal)
      return false;
    reason = GetGoalReachedResult();
    return true;
  }

  /// <summary>
  /// The result that names what the player achieved, by the kind of condition.
  /// </summary>
  private GameResult.GameOverID GetGoalReachedResult()
  {
    switch (this)
    {
      case WinConditionHoldTheLineOffense _:
      case WinConditionHoldTheLineDefense _:
        return GameResult.GameOverID.GameOver_Hold_The_Line;
      case WinConditionStronghold _:
        return GameResult.GameOverID.GameOver_Stronghold_Destroyed;
      case WinConditionDestroyHexes _:
        return GameResult.GameOverID.GameOver_Buildings_Destroyed;
      case WinConditionHexRush _:
      case WinConditionHexRushDefense _:
        return GameResult.GameOverID.GameOver_Hex_Rush;
      case WinConditionFarmlandsOffense _:
      case WinConditionFarmlandsDefense _:
        return GameResult.GameOverID.GameOver_Farmlands_Offense;
      case WinConditionArcaneLore _:
        return GameResult.GameOverID.GameOver_Arcane_Limit_Reached;
      case WinConditionBuildingSearch _:
        return GameResult.GameOverID.GameOver_Building_Search;
      case WinConditionCaravanOffense _:
      case WinConditionCaravanDefense _:
        return GameResult.GameOverID.GameOver_Caravan;
      case WinCondition10AOffense _:
      case WinCondition10ADefense _:
        return GameResult.GameOverID.GameOver_Protect_The_People;
      case WinConditionEscortBaron _:
        return GameResult.GameOverID.GameOver_Escort_Baron;
      case WinConditionAssassination _:
      case WinConditionAssassinationDefend _:
        return GameResult.GameOverID.GameOver_Assassination;
      default:
        return GameResult.GameOverID.GameOver_Units_Eliminated;
    }
  }
}

/*
 * Gives a player one point per turn for each victory-point hex their unit stands on, up to a goal
 * read from XML. The VP hexes are captured once from the base goal hexes at setup, and later goal
 * searches filter that fixed set. Scores show on both players' scoreboards. AI weighting grows
 * exponentially as the player nears the goal.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Xml.Linq;
using System.Collections.Generic;

using NotificationType = GameUIManager.NotificationType;

public class WinConditionVictoryPoint : WinConditionBase
{
  List<HexController> _vpHexes;

  public int GoalVP = 15;

  public WinConditionVictoryPoint( XElement xmlElement ) : base( xmlElement )
  {
    // GoalVP is passed as out, so its initializer of 15 is always replaced here.
    WinConditionBase.ParsePointGoal( xmlElement, out GoalVP, 8 );

    _roundLimit       = int.MaxValue;   // To update win condition scoring status to highest as possible.
    if( _scoreboardData != null )
    {
      _scoreboardData.NumPips = GoalVP;
    }
  }

  public override void InitializeWinCondition( PlayerController player, PlayerController opponent )
  {
    base.InitializeWinCondition( player, opponent );

    // Copied after base setup so the VP set stays fixed while _goalHexes changes.
    _vpHexes = new List<HexController>( _goalHexes );

    _bitShiftedPlayerIdToScoreOn      = BitShiftPlayerId( player.Data.ID ) | BitShiftPlayerId( opponent.Data.ID );
  }

  public override IEnumerator CoroutineScoreTurn()
  {
    List<HexController> playerVPs = new List<HexController>();
    foreach( var controller in _vpHexes )
    {
      // Empty hexes are skipped before CurrentUnit is read.
      if( controller.Data.IsEmpty )
        continue;

      if( controller.Data.CurrentUnit.UnitData.PlayerID == _player.Data.ID )
      {
        playerVPs.Add( controller );
      }
    }

    if (playerVPs.Count > 0)
    {
      // Show UI messaging
      string notification = string.Empty;
      // The message depends on whether the current player is AI, not on who is scoring, and the
      // plural forms take the hex count.
      if (GameController.Instance.CurrentPlayer.IsAI)
      {
        if (playerVPs.Count == 1)
        {
          notification = Localization.Get("UI_GameNotification_EnemyVP");
        }
        else
        {
          notification = string.Format(Localization.Get("UI_GameNotification_EnemyVPs"), playerVPs.Count);
        }
      }
      else
      {
        if (playerVPs.Count == 1)
        {
          notification = Localization.Get("UI_GameNotification_PlayerVP");
        }
        else
        {
          notification = string.Format(Localization.Get("UI_GameNotification_PlayerVPs"), playerVPs.Count);
        }
      }

      GameUIManager.Instance.NotificationArea.TextNotification.ShowText(notification);


      // Each held hex starts its own effect without waiting and adds one point, so two held hexes
      // add 2; a single 2-second wait follows the loop.
      foreach (var vpHex in playerVPs)
      {
        // Add one VP to the player's score!
        Vector3 hexWorldPosition = vpHex.transform.position;
        PersistentGameObject.Instance.StartCoroutine( CoroutineAnimateVpReward( hexWorldPosition ) );
        _player.Data.Score++;
        GameUIManager.Instance.UpdateScoreForPlayer( _player );
      }
      yield return new WaitForSeconds( 2f );
    }
  }

  private IEnumerator CoroutineAnimateVpReward( Vector3 worldPosition )
  {
    EffectBase effect = EffectFactory.Create( EffectType.VPGained, worldPosition );
    yield return PersistentGameObject.Instance.StartCoroutine( EffectBase.CoroutineWaitForEffectCompletion( effect ) );
  }

  // Weight is 0 if not a goal hex, that's what makes it a goal hex 
  public override float GetHexWeight( HexController hex )
  {
    float weight = 0.0f;
    if( _vpHexes.Contains( hex ) )
    {
      // With GoalVP 8 and a score of 3, the weight is (3+1)/8*3 = 1.5, or e^1.5 ≈ 4.48, giving
      // about 44.8. For an empty hex it is doubled to 3, or e^3 ≈ 20.1, giving about 201.
      weight  = (_player.Data.Score + 1) / (float)GoalVP * 3f;
      if( hex.Data.IsEmpty )
      {
        weight *= 2f; // It's empty so make it a big deal since we basically win at this point
      }
      weight  = Mathf.Exp( weight );
    }
    return weight * 10f;
  }

  protected override bool NeedToUpdateDistanceMaps()
  {
    return true;
  }

  protected override IList<HexController> FindGoalHexes()
  {
    IEnumerable<HexController> hexes = null;
    // Before setup _vpHexes is null, so the whole board is searched; after setup only the fixed
    // set is filtered, dropping hexes the player already holds.
    if( _vpHexes == null )
    {
      hexes = HexBoard.GetAllHexes();
    }
    else{
      hexes = _vpHexes;
    }

    return new List<HexController>( hexes.Where( ( hex ) => hex != null &&
                                                            hex.HasComponent<MissionHexVictoryPoint>() &&
                                                           !ContainsUnitWithPlayerId( hex, _player.Data.ID ) ) );

  }

  public override bool WillScoreThisTurn( UnitController unit )
  {
    // Checks the fixed VP set, so a unit on any VP hex counts even when that hex has left the goal
    // list.
    return _vpHexes.Contains( unit.CurrentHex );
  }

  public override bool ShouldHoldAttack( UnitController unit )
  {
    // True whenever the unit stands on a VP hex.
    return _vpHexes.Contains( unit.CurrentHex );
  }
}

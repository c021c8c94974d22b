/*
 * Defensive assassination variant that drives the Baron as an AI-planned unit. At the start of the
 * command phase it activates the Baron, asks for its best order and shows it at the target hex. At
 * the end of the command phase it snaps the Baron back to its turn start hex, and in the move
 * phase it moves to the planned hex.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;


public class WinConditionU3Defense : WinConditionAssassinationDefend
{
  UnitController _baron;
  HexController _hexBaronIsMovingTo;

  public WinConditionU3Defense(XElement xmlParent)
    : base(xmlParent)
  {
  }

  public override string BossActivationTexture
  {
    get
    {
      return "Boss_Uthuk_Baron";
    }
  }

  public override void InitializeWinCondition(PlayerController player, PlayerController opponent)
  {
    if (player != null)
    {
      var unitList = player.GetAllUnits();
      if (unitList != null)
      {
        // Takes the player's first unit of the Baron type; if there is none, only an error is
        // logged and the command-phase methods return early.
        _baron = unitList.FirstOrDefault( (unit) => unit.UnitData.UnitID == UnitData.UnitType.Daqan_Baron );
      }
    }

    if (_baron == null)
    {
      DebugBehaviour.LogError("Unable to locate Baron unit");
    }

    base.InitializeWinCondition(player, opponent);
  }

  public override IEnumerator CoroutineBeginCommandPhaseLogic()
  {
    if (_baron == null)
      yield break;

    // Cleared first, so a failed planning step leaves no target from an earlier turn.
    _hexBaronIsMovingTo = null;

    yield return PersistentGameObject.Instance.StartCoroutine(WinConditionBase.CoroutineActivateSpecialUnit(_baron));

    AIOrders.UnitOrderAI baronOrders = null;
    yield return PersistentGameObject.Instance.StartCoroutine( this.CoroutineGetBestUnit( new List<UnitController>() { _baron }, null, ( AIOrders.UnitOrderAI order ) =>
    {
        baronOrders = order;
    } ) );
        
    if (baronOrders == null)
    {
      DebugBehaviour.LogWarning("Unable to create orders for Baron");
      yield break;
    }

    _hexBaronIsMovingTo = baronOrders.HexToMoveTo;
    _baron.SyncToHex(_hexBaronIsMovingTo);
  }

  public override IEnumerator CoroutineEndCommandPhaseLogic()
  {
    if (_baron == null)
      yield break;

    _baron.SyncToHex(_baron.TurnStartHex);
  }

  public override IEnumerator CoroutineBeginMovePhaseLogic()
  {
    yield return PersistentGameObject.Instance.StartCoroutine(CoroutineMovePlannedNPC(_baron, _hexBaronIsMovingTo));
  }

  public override IEnumerator CoroutineEndMovePhaseLogic()
  {
    // A planned destination means the move ran at the start of the phase; otherwise the
    // start-of-phase move is run again.
    if (_hexBaronIsMovingTo != null)
      yield break;

    yield return PersistentGameObject.Instance.StartCoroutine(CoroutineBeginMovePhaseLogic());
  }

}

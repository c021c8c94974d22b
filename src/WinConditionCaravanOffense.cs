/*
 * Runs a mission in which an opponent-owned NPC caravan walks the path that
 * WinConditionCaravanDefense.CalculateCaravanPath builds. The caravan is found as the first of the
 * opponent's NPC units carrying MissionUnitProtect. Each scored turn moves it one hex along that
 * path, pushing a blocking unit aside with out-of-combat damage to both. Once it stands on the
 * last path hex, the next scored turn drives it off the board to the right and sets
 * CaravanEscaped. The caravan's current hex is the only goal hex, so distance maps are rebuilt
 * every update and AI weights follow it. Its destruction event triggers a game-over check.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using CaravanSorter = WinConditionCaravanDefense.CaravanPathSorter;

public class WinConditionCaravanOffense : WinConditionBase
{
    /// <summary>
    /// Found lazily by FindCaravan, called from FindGoalHexes or CoroutineIntroduceCaravan. It
    /// stays null when the opponent has no matching NPC unit, and several coroutines stop early on
    /// null.
    /// </summary>
    private UnitController _caravanUnit;
    /// <summary>
    /// Ordered hexes from start to exit. Index 0 is where the introduction lands the caravan, and
    /// the last entry is where it leaves the board.
    /// </summary>
    private List<HexController> _caravanPath;
    /// <summary>
    /// Every board hex, passed to each path search so movement may route anywhere on the board.
    /// </summary>
    private HashSet<HexController> _searchSpace;
    private bool _caravanEscaped;

    public WinConditionCaravanOffense(XElement xmlElement) : base(xmlElement) {}

    public bool CaravanEscaped
    {
        get { return _caravanEscaped; }
    }

    public override void InitializeWinCondition(PlayerController player, PlayerController opponent)
    {
        base.InitializeWinCondition(player, opponent);
        _caravanPath = WinConditionCaravanDefense.CalculateCaravanPath(new CaravanSorter());

        _searchSpace = new HashSet<HexController>(HexBoard.GetAllHexes());
        _caravanUnit.UnitWillBeDestroyed += OnCaravanDestroyed;

        // Scoring is registered for both player IDs 0 and 1, combined as a bitmask.
        _bitShiftedPlayerIdToScoreOn = BitShiftPlayerId(0) | BitShiftPlayerId(1);
    }

    public override IEnumerator CoroutineScoreTurn()
    {
        if (_caravanUnit == null) yield break;
        // Until the caravan reaches the final path hex it advances; on that hex this turn drives
        // it off instead.
        if (_caravanUnit.CurrentHex != _caravanPath[_caravanPath.Count-1])
        {
            yield return PersistentGameObject.Instance.StartCoroutine(CoroutineAdvanceCaravan(1));
            // The VP effect plays only if the caravan survived the advance, since a blocked move
            // damages it.
            if (_caravanUnit != null && !_caravanUnit.UnitData.IsDead)
            {
                AudioController.Play(SoundHookID.Mission_CaravanVP);
                var effect = EffectFactory.Create(EffectType.VPGained, _caravanUnit.CurrentHex.transform.position);
                yield return PersistentGameObject.Instance.StartCoroutine(EffectBase.CoroutineWaitForEffectCompletion(effect));
            }
        }
        else
        {
            yield return PersistentGameObject.Instance.StartCoroutine(CoroutineExitCaravan());
            _caravanEscaped = true;
        }
    }

    /// <summary>
    /// Clears the next path hex for the caravan. The occupant is sent one step further in the
    /// caravan's direction of travel, as given by RetreatLogic.GetHexDelta from startHex to
    /// blockingHex, or else to a neighbouring hex it can occupy, and the caravan then moves into
    /// the freed hex. With no retreat hex the caravan stays put after a two-second pause.
    /// CoroutineAdvanceCaravan detects this because the caravan is not on blockingHex.
    /// </summary>
    private IEnumerator CoroutineHandleBlockingUnit(HexController startHex, HexController blockingHex)
    {
        var unitInBlockingHex = blockingHex.Data.CurrentUnit;
        if (unitInBlockingHex == null)
        {
            DebugBehaviour.LogWarning("Unable to locate unit in blocking hex");
            yield break;
        }

        int deltaX;
        int deltaY;
        RetreatLogic.GetHexDelta(blockingHex, startHex, out deltaX, out deltaY, _player.Data.ID);
        HexController retreatHex = HexBoard.GetHex(blockingHex.Data.CoordinateX + deltaX, blockingHex.Data.CoordinateZ + deltaY);   

        // Unit can't retreat to preferred hex
        if (!unitInBlockingHex.CanOccupy(retreatHex))
        {
            List<HexController> surroundingHexes = new List<HexController>(blockingHex.GetSurroundingHexes().Where(hex => hex.CanUnitOccupy(unitInBlockingHex)));
            if (surroundingHexes.Count > 0)
            {
                retreatHex = surroundingHexes.GetRandomElementFENVIBEX();

            }
            else
            {
                retreatHex = null;
            }
        }

        // Both units take out-of-combat damage before any move. These coroutines are started but
        // not awaited, so they may not have finished when the death check below runs.
        PersistentGameObject.Instance.StartCoroutine(_caravanUnit.CoroutineApplyDamageOutOfCombat(-1));
        PersistentGameObject.Instance.StartCoroutine(DamageLogic.CoroutineDamageOutOfCombat(unitInBlockingHex, -1));

      if (_caravanUnit == null || _caravanUnit.UnitData.IsDead) yield break;  // Abort if caravan is dead
      if (retreatHex != null)
      {
            var retreatPath = MovementLogic.GetPathFromHexToHex(blockingHex, retreatHex, _searchSpace, false);
            if (unitInBlockingHex != null && !unitInBlockingHex.UnitData.IsDead)
            {
                PersistentGameObject.Instance.StartCoroutine(unitInBlockingHex.CoroutineMoveUnit(retreatPath));
                // The caravan's move begins 0.3 seconds after the blocker starts retreating.
                yield return new WaitForSeconds(0.3f);
            }

            yield return PersistentGameObject.Instance.StartCoroutine(
                _caravanUnit.CoroutineMoveUnit(MovementLogic.GetPathFromHexToHex(_caravanUnit.CurrentHex, blockingHex, _searchSpace, false)));
            // The caravan's move is awaited but the blocker's is not, so this loop holds control
            // until the retreat has finished too.
            while (unitInBlockingHex != null && !unitInBlockingHex.UnitData.IsDead && unitInBlockingHex.IsMoving)
            {
                yield return null;
            }
        }
        else
        {
            yield return new WaitForSeconds(2);
        }
    }

    /// <summary>
    /// movesRemaining limits how many hexes one call may cover. After each step, a further step is
    /// taken only while moves remain and the following path hex lies one more delta along the same
    /// line. For example, with movesRemaining 2 on a straight stretch the caravan moves two hexes.
    /// CoroutineScoreTurn passes 1, so the recursive call gets 0 and stops at the first check.
    /// </summary>
    public IEnumerator CoroutineAdvanceCaravan(int movesRemaining)
    {
        if (movesRemaining <= 0) yield break;
        // If the caravan is not on the path, IndexOf gives -1 and nextHex becomes the first path
        // hex. With the caravan on the last path hex nextHexIndex would be out of range, which
        // CoroutineScoreTurn checks for first.
        int indexOfCaravan = _caravanPath.IndexOf(_caravanUnit.CurrentHex);
        int nextHexIndex = indexOfCaravan+1;
        HexController nextHex = _caravanPath[nextHexIndex];
        int deltaX;
        int deltaY;
        RetreatLogic.GetHexDelta(nextHex, _caravanUnit.CurrentHex, out deltaX, out deltaY, _player.Data.ID);
        if (!nextHex.CanUnitOccupy(_caravanUnit))
        {
            yield return PersistentGameObject.Instance.StartCoroutine(CoroutineHandleBlockingUnit(_caravanUnit.CurrentHex, nextHex));
            // The advance stops here if the caravan died from the push damage or could not enter
            // the blocked hex.
            if (_caravanUnit == null || _caravanUnit.UnitData.IsDead || _caravanUnit.CurrentHex != nextHex) yield break;
        }
        else 
        { 
            yield return PersistentGameObject.Instance.StartCoroutine(_caravanUnit.CoroutineMoveUnit(MovementLogic.GetPathFromHexToHex(_caravanUnit.CurrentHex, _caravanPath[nextHexIndex], _searchSpace, false)));          
        }
        indexOfCaravan = nextHexIndex;
        // Can we advance again?
        if (indexOfCaravan < (_caravanPath.Count-1))
        {
            var secondAdvanceHex = _caravanPath[indexOfCaravan + 1];
            // A second advance needs the same step, applied once more from nextHex, to land
            // exactly on the following path hex.
            if (HexBoard.GetHex(nextHex.Data.CoordinateX + deltaX, nextHex.Data.CoordinateZ + deltaY) == secondAdvanceHex)
            {
                yield return PersistentGameObject.Instance.StartCoroutine(CoroutineAdvanceCaravan(movesRemaining - 1));
            }
        }
    }

    public override float GetHexWeight(HexController hex)
    {
        if (IsGoalHex(hex))
        {
            // The caravan's hex weighs more each turn: (TurnCount + 1) * 10, e.g. 40 on turn 3.
            return (GameController.Instance.TurnCount + 1) * 10;
        }
        else if (IsNextPathHex(hex, _caravanUnit.CurrentHex, _caravanPath))
        {
            // The hex the caravan will enter next weighs one below its base weight.
            return base.GetHexWeight(hex) - 1;
        }
        return base.GetHexWeight(hex);
    }

    public override IEnumerator CoroutineAfterMissionGoalLogic()
    {
        yield return PersistentGameObject.Instance.StartCoroutine(CoroutineIntroduceCaravan());
    }

    public static bool IsNextPathHex(HexController hex, HexController caravanCurrentHex, List<HexController> caravanPath)
    {
        if (hex == null || caravanPath == null || caravanCurrentHex == null) return false;

        // The +1 below turns IndexOf's -1 into 0, which is rejected, so a caravan off the path
        // marks no hex. A caravan on the last hex yields Count, which is also rejected.
        int indexOfCaravan = caravanPath.IndexOf(caravanCurrentHex);
        indexOfCaravan++;
        if (indexOfCaravan >= caravanPath.Count || indexOfCaravan == 0) return false;

        return caravanPath[indexOfCaravan] == hex;
    }

    protected override IList<HexController> FindGoalHexes()
    {
        if (_caravanUnit == null)
        {
            FindCaravan();
        }
        List<HexController> goalHexes = new List<HexController>();
        if (_caravanUnit != null)
        {
            // The goal list holds at most one hex, and is empty when no caravan is found.
            goalHexes.Add(_caravanUnit.CurrentHex);
        }
        return goalHexes;
    }

    protected override bool NeedToUpdateDistanceMaps()
    {
        // Always rebuilt because the single goal hex moves with the caravan.
        return true;
    }

    private void FindCaravan()
    {
        _caravanUnit = _opponent.FindNPCUnits().FirstOrDefault(unit => unit.HasComponent<MissionUnitProtect>());
    }

    private void OnCaravanDestroyed(UnitController unit)
    {
        // Unsubscribes before the game-over check, so the handler runs at most once for this unit.
        _caravanUnit.UnitWillBeDestroyed -= OnCaravanDestroyed;
        GameController.Instance.CheckGameOver();
    }

    private IEnumerator CoroutineIntroduceCaravan()
    {
        if (_caravanUnit == null)
        {
            FindCaravan();
        }
        // The caravan is placed 10 world units left of where it stands, activated and walked
        // off-grid to the first path hex. It is then snapped exactly onto that hex.
        Vector3 startingPosition = _caravanUnit.transform.position + 10 * Vector3.left;
        Vector3 goalPosition = _caravanPath[0].transform.position;
        _caravanUnit.transform.position = startingPosition;
        _caravanUnit.gameObject.SetActive(true);
        yield return PersistentGameObject.Instance.StartCoroutine(UnitController.CoroutineMoveUnitOffGrid(_caravanUnit, startingPosition, goalPosition));
        _caravanUnit.transform.position = _caravanPath[0].transform.position;
    }

    private IEnumerator CoroutineExitCaravan()
    {
        Vector3 startingPosition = _caravanUnit.transform.position;
        // Mirrors the introduction: the caravan drives 10 world units to the right and is not
        // placed back on the grid.
        Vector3 goalPosition = startingPosition + 10 * Vector3.right;
        yield return PersistentGameObject.Instance.StartCoroutine(UnitController.CoroutineMoveUnitOffGrid(_caravanUnit, startingPosition, goalPosition));
    }

    public override bool ShouldAdvance(UnitController unit, HexController evacuatedHex)
    {
        // No unit advances into an evacuated hex that is a goal hex.
        if (IsGoalHex(evacuatedHex)) return false;

        return base.ShouldAdvance(unit, evacuatedHex);
    }
}

/*
 * Serves as the shared base for mission win conditions: a static factory builds the concrete
 * subclass named by an XML "type" attribute, and the constructor reads round-limit and scoreboard
 * settings. InitializeWinCondition then binds the player and opponent, subscribes to their unit
 * deaths and computes goal hexes through the overridable FindGoalHexes. When the current player is
 * AI, goal hexes feed distance maps built over several frames, which drive GetMinDistanceToGoal
 * and the AI hex weights. Turn and phase coroutines are hooks that do nothing here unless
 * overridden, and the base scoring only handles timed games.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

public abstract partial class WinConditionBase
{
  protected PlayerController _player;
  protected PlayerController _opponent;
  /// <summary>
  /// One distance map per goal hex, in the same order as _goalHexes; null until a build starts or
  /// when there are no goals.
  /// </summary>
  protected Dictionary<HexController, int>[] _distanceMaps;
  private static readonly float[] s_unitWeightsDefault = new float[] { 0.25f, 0.25f, 0.2f, 0.2f, 0.1f };
  protected IList<HexController> _goalHexes;
  protected int _roundLimit = -1;
  /// <summary>
  /// Bit mask of the player id whose scoring this condition tracks, made by BitShiftPlayerId; -1
  /// until initialized.
  /// </summary>
  protected int _bitShiftedPlayerIdToScoreOn = -1;
  protected bool _scoreOnPlayer0;
  protected bool _scoreOnPlayer1;
  protected bool _isBuildingDistanceMaps;
  protected GameUIScoreboard.ScoreboardData _scoreboardData;

  public PlayerController Player => _player;

  public PlayerController Opponent => _opponent;

  public GameUIScoreboard.ScoreboardData ScoreboardData => _scoreboardData;

  public virtual int PointGoal => -1;

  public virtual string BossActivationTexture => string.Empty;

  public virtual float[] UnitDeploymentWeights => s_unitWeightsDefault;

  public int RoundLimit => _roundLimit;

  public bool IsBuildingDistanceMaps => _isBuildingDistanceMaps;

  public WinConditionBase(XElement xmlWinCondition)
  {
    _scoreboardData = new GameUIScoreboard.ScoreboardData(xmlWinCondition);
    FENVIBEXTools.TryParseInt(xmlWinCondition.Element("RoundLimit"), out _roundLimit, -1);
    // The pip count is replaced only when a round limit above -1 was read, so a limit of 0 still
    // sets zero pips.
    if (_roundLimit <= -1)
      return;
    _scoreboardData.NumPips = _roundLimit;
  }

  /// <summary>
  /// Tests the id's bit against the mask; with the mask built from id 1 (value 2), id 1 gives 2
  /// &amp; 2 = 2 and true, while id 0 gives 1 &amp; 2 = 0 and false.
  /// </summary>
  public bool ScoresOnPlayerId(int playerId) => (BitShiftPlayerId(playerId) & _bitShiftedPlayerIdToScoreOn) != 0;

  /// <summary>
  /// By default the scoring mask is the player's own id; subclasses may overwrite it after this
  /// call. Goal hexes are computed last, so anything FindGoalHexes reads must be set up before
  /// calling this base method.
  /// </summary>
  public virtual void InitializeWinCondition(PlayerController player, PlayerController opponent)
  {
    _bitShiftedPlayerIdToScoreOn = BitShiftPlayerId(player.Data.ID);
    _player = player;
    player.UnitDied += OnFriendlyUnitDied;
    _opponent = opponent;
    opponent.UnitDied += OnOpponentUnitDied;
    CalculateGoalHexes();
  }

  public virtual bool IsGoalHex(HexController hex) => _goalHexes != null && hex != null && _goalHexes.Contains(hex);

  /// <summary>
  /// Goal hexes get a flat 10; every other hex uses its own hex score.
  /// </summary>
  public virtual float GetHexWeight(HexController hex) => IsGoalHex(hex) ? 10f : hex.Data.GetHexScore();

  public virtual float GetHexWeight(HexController hex, UnitController unit) => GetHexWeight(hex);

  protected virtual bool NeedToUpdateDistanceMaps() => false;

  public virtual bool CanUnitAttackDefender(UnitController attacker, UnitController defender) => PhaseAttack.AreEnemyUnits(attacker, defender) && !attacker.HasModifier<ModifierCombatNoAttack>(false);

  /// <summary>
  /// Advance into the vacated hex when it is a goal or scores strictly higher for this unit than
  /// the hex it is on now.
  /// </summary>
  public virtual bool ShouldAdvance(UnitController unit, HexController evacuatedHex) => IsGoalHex(evacuatedHex) || AIBaseLogic.GetHexScoreForUnit(unit, unit.CurrentHex) < AIBaseLogic.GetHexScoreForUnit(unit, evacuatedHex);

  /// <summary>
  /// Returns the smallest distance from sourceHex to any goal across all maps; int.MaxValue means
  /// unknown, either because maps are still being built, were never built, or no map contains the
  /// hex.
  /// </summary>
  public virtual int GetMinDistanceToGoal(HexController sourceHex)
  {
    if (_isBuildingDistanceMaps || _distanceMaps == null)
      return int.MaxValue;
    if (sourceHex == null)
      return int.MaxValue;
    int minDistance = int.MaxValue;
    for (int index = 0; index < _distanceMaps.Length; ++index)
    {
      if (_distanceMaps[index] != null && _distanceMaps[index].ContainsKey(sourceHex))
        minDistance = Mathf.Min(minDistance, _distanceMaps[index][sourceHex]);
    }
    return minDistance;
  }

  public virtual IEnumerator CoroutineCameraFrameEndOfTurn(float duration)
  {
    if (_goalHexes == null || _goalHexes.Count == 0)
    {
      DebugBehaviour.LogWarning("No goal hexes");
    }
    else
    {
      Vector3[] goalWorldPositions = new Vector3[_goalHexes.Count];
      for (int i = 0; i < goalWorldPositions.Length; ++i)
        goalWorldPositions[i] = _goalHexes[i].transform.position;
      yield return PersistentGameObject.Instance.StartCoroutine(CameraController.Instance.CoroutineFrameBattlefield(goalWorldPositions, duration));
    }
  }

  /// <summary>
  /// In timed games the score simply mirrors the round count; non-timed games score nothing here.
  /// </summary>
  public virtual IEnumerator CoroutineScoreTurn()
  {
    if (IsTimedGame())
    {
      _player.Data.Score = GameController.Instance.RoundCount;
      GameUIManager.Instance.UpdateScoreForPlayer(_player);
    }
    yield return null;
  }

  public virtual IEnumerator CoroutineBeginCommandPhaseLogic()
  {
    yield break;
  }

  public virtual IEnumerator CoroutineEndCommandPhaseLogic()
  {
    yield break;
  }

  public virtual IEnumerator CoroutineBeginMovePhaseLogic()
  {
    yield break;
  }

  public virtual IEnumerator CoroutineEndMovePhaseLogic()
  {
    yield break;
  }

  public virtual IEnumerator CoroutineAfterMissionGoalLogic()
  {
    yield break;
  }

  public virtual void Cleanup()
  {
    _player = null;
    _opponent = null;
  }

  /// <summary>
  /// Missing "type" attribute gives null silently; an unrecognized value logs the attribute and
  /// also gives null, so callers must handle null.
  /// </summary>
  public static WinConditionBase Deserialize(XElement element)
  {
    XAttribute typeAttribute = element.Attribute("type");
    if (typeAttribute == null)
      return null;
    switch (typeAttribute.Value)
    {
      case "DefendHexes":
        return new WinConditionDefendHexes(element);
      case "DestroyHexes":
        return new WinConditionDestroyHexes(element);
      case "HoldTheLineOffense":
        return new WinConditionHoldTheLineOffense(element);
      case "HoldTheLineDefense":
        return new WinConditionHoldTheLineDefense(element);
      case "VictoryPoint":
        return new WinConditionVictoryPoint(element);
      case "ArcaneLore":
        return new WinConditionArcaneLore(element);
      case "CaravanOffense":
        return new WinConditionCaravanOffense(element);
      case "CaravanDefense":
        return new WinConditionCaravanDefense(element);
      case "HexRush":
        return new WinConditionHexRush(element);
      case "HexRushDefense":
        return new WinConditionHexRushDefense(element);
      case "Deathmatch":
        return new WinConditionDeathmatch(element);
      case "Assassination":
        return new WinConditionAssassination(element);
      case "AssassinationDefense":
        return new WinConditionAssassinationDefend(element);
      case "BuildingSearch":
        return new WinConditionBuildingSearch(element);
      case "FarmlandsOffense":
        return new WinConditionFarmlandsOffense(element);
      case "FarmlandsDefense":
        return new WinConditionFarmlandsDefense(element);
      case "8ADefense":
        return new WinCondition8ADefense(element);
      case "8BOffense":
        return new WinCondition8BOffense(element);
      case "10AOffense":
        return new WinCondition10AOffense(element);
      case "10ADefense":
        return new WinCondition10ADefense(element);
      case "11ADefense":
        return new WinCondition11ADefense(element);
      case "EscortBaron":
        return new WinConditionEscortBaron(element);
      case "12AOffense":
        return new WinCondition12AOffense(element);
      case "12ADefense":
        return new WinCondition12ADefense(element);
      case "12BOffense":
        return new WinCondition12BOffense(element);
      case "DeathmatchGold":
        return new WinConditionDeathmatchGold(element);
      case "Stronghold":
        return new WinConditionStronghold(element);
      case "WinConditionU3Defense":
        return new WinConditionU3Defense(element);
      case "WinConditionU2Offense":
        return new WinConditionU2Offense(element);
      case "WinConditionGatecrasherOffense":
        return new WinConditionGatecrasherOffense(element);
      default:
        DebugBehaviour.LogError("Unable to determine win condition for type: " + typeAttribute);
        return null;
    }
  }

  protected virtual IList<HexController> FindGoalHexes() => null;

  /// <summary>
  /// Builds one map per frame and sets _isBuildingDistanceMaps meanwhile, so GetMinDistanceToGoal
  /// returns int.MaxValue until every map is ready instead of reading a half-filled array.
  /// </summary>
  protected IEnumerator CoroutineInitializeDistanceMaps()
  {
    _distanceMaps = null;
    if (_goalHexes == null || _goalHexes.Count == 0)
    {
      DebugBehaviour.LogWarning("Unable to build distance maps. (No goal hexes)");
    }
    else
    {
      _isBuildingDistanceMaps = true;
      _distanceMaps = new Dictionary<HexController, int>[_goalHexes.Count];
      for (int i = 0; i < _distanceMaps.Length; ++i)
      {
        _distanceMaps[i] = AStarManager.BuildPureDistanceMap(_goalHexes[i]);
        yield return null;
      }
      _isBuildingDistanceMaps = false;
    }
  }

  /// <summary>
  /// With a limit of 10, this becomes true during the non-starting player's end-turn phase once the
  /// round count reaches 10.
  /// </summary>
  protected virtual bool ExceededRoundLimit() => IsTimedGame() && AtEndOfRound() && GameController.Instance.RoundCount >= _roundLimit;

  protected bool AtEndOfRound()
  {
    GameController instance = GameController.Instance;
    // A round ends on the end-turn phase of the player who moves second.
    return !instance.CurrentPlayer.IsStartingPlayer && instance.CurrentPhase is PhaseEndTurn;
  }

  /// <summary>
  /// True only when the hex holds a unit of that player id that is not dead.
  /// </summary>
  protected static bool ContainsUnitWithPlayerId(HexController hex, int id)
  {
    if (hex == null || hex.Data.IsEmpty)
      return false;
    UnitController currentUnit = hex.Data.CurrentUnit;
    return currentUnit.UnitData.PlayerID == id && !currentUnit.UnitData.IsDead;
  }

  /// <summary>
  /// The old list is cleared in place before being replaced, so any holder of that list sees it
  /// empty.
  /// </summary>
  public void CalculateGoalHexes()
  {
    if (_goalHexes != null)
      _goalHexes.Clear();
    _goalHexes = FindGoalHexes();
    // Maps are built only for an AI current player, never while a build is running, and, because
    // && binds tighter than ||, only when no maps exist yet or the subclass asks for updates.
    if (GameController.Instance.CurrentPlayer == null || !GameController.Instance.CurrentPlayer.IsAI || _isBuildingDistanceMaps || _distanceMaps != null && !NeedToUpdateDistanceMaps())
      return;
    PersistentGameObject.Instance.StartCoroutine(CoroutineInitializeDistanceMaps());
  }

  public virtual float GetHotZoneWeight(HexController hex)
  {
    // Substituting 1 for an unknown distance keeps distance + 10 from overflowing; distance 0
    // gives 1 + 1/10 = 1.1, distance 5 gives about 1.067, unknown gives about 1.091.
    int distance = GetMinDistanceToGoal(hex);
    if (distance == int.MaxValue)
      distance = 1;
    return 1f + 1f / (distance + 10);
  }

  public virtual bool WillScoreThisTurn(UnitController unit) => false;

  public virtual bool ShouldHoldAttack(UnitController unit) => false;

  protected virtual void OnFriendlyUnitDied(UnitController unit)
  {
  }

  protected virtual void OnOpponentUnitDied(UnitController target) => GameController.Instance.CheckGameOver();

  /// <summary>
  /// Hexes the unit cannot occupy are logged and skipped without calling the callback. Each other
  /// hex scores its AI position score plus 0.1 per turn the unit went without orders, so 3 idle
  /// turns add 0.3; hexScore stays 0.
  /// </summary>
  protected virtual void EvaluateReachableHexes(
    UnitController unitToOrder,
    IEnumerable<HexController> reachableHexes,
    Action<float, HexController, int> scoringCallback)
  {
    foreach (HexController reachableHex in reachableHexes)
    {
      float hexScore = 0.0f;
      if (!reachableHex.CanUnitOccupy(unitToOrder))
      {
        DebugBehaviour.LogWarning("Non-Empty hex flagged as enterable!");
        DebugBehaviour.Log(reachableHex);
        DebugBehaviour.Log(reachableHex.Data.CurrentUnit);
        DebugBehaviour.Log(unitToOrder);
      }
      else
      {
        int numTargets = 0;
        float positionScore = AIBaseLogic.GetHexScoreForUnit(unitToOrder, reachableHex, out numTargets);
        float idleBonus = 0.1f * (float) unitToOrder.TurnsWithoutOrder;
        float totalScore = hexScore + positionScore + idleBonus;
        scoringCallback(totalScore, reachableHex, numTargets);
      }
    }
  }

  /// <summary>
  /// Returns null rather than an empty list when no matching living unit is found, so callers must
  /// check for null.
  /// </summary>
  protected static IList<UnitController> GetUnitsInHexes(
    ICollection<HexController> searchSpace,
    int playerId)
  {
    List<UnitController> units = null;
    foreach (HexController hex in searchSpace)
    {
      if (ContainsUnitWithPlayerId(hex, playerId))
      {
        if (units == null)
          units = new List<UnitController>();
        units.Add(hex.Data.CurrentUnit);
      }
    }
    return units;
  }

  /// <summary>
  /// Non-goal hexes give 0. For goal hexes, with score 1 and goal 4, (1 + 1) / 4 * 3 = 1.5, doubled
  /// to 3 when empty, then Exp(3) ≈ 20.09 and times 10 ≈ 200.9; weight rises steeply as the player
  /// nears the goal.
  /// </summary>
  protected float GetGoalWeightedHexScore(HexController hex, int goalScore)
  {
    float weight = 0.0f;
    if (IsGoalHex(hex))
    {
      weight = (float) (_player.Data.Score + 1) / (float) goalScore * 3f;
      if (hex.Data.IsEmpty)
        weight *= 2f;
      weight = Mathf.Exp(weight);
    }
    return weight * 10f;
  }

  protected static int BitShiftPlayerId(int playerId) => 1 << playerId;

  protected static IEnumerator CoroutineActivateSpecialUnit(
    UnitController unitToActivate)
  {
    if (!(unitToActivate == null))
    {
      unitToActivate.ActivateUnit();
      yield return PersistentGameObject.Instance.StartCoroutine(AICommandPhaseLogic.CoroutineRemoveStatusEffects(unitToActivate));
    }
  }

  /// <summary>
  /// When no target is given or the target is out of reach, the unit's best order is requested and
  /// its hex replaces the target. The camera focuses first, then movement and tracking start
  /// together, and only the move is awaited.
  /// </summary>
  protected IEnumerator CoroutineMovePlannedNPC(
    UnitController npcToMove,
    HexController hexToMoveTo)
  {
    if (!(npcToMove == null))
    {
      HashSet<HexController> potentialMoves = MovementLogic.GetPotentialMoveHexesForUnit(npcToMove, npcToMove.CurrentHex, npcToMove.GetMovementValue());
      if (potentialMoves == null || potentialMoves.Count == 0)
      {
        DebugBehaviour.LogWarning("Unable to find potential moves for " + npcToMove);
      }
      else
      {
        if (hexToMoveTo == null || !potentialMoves.Contains(hexToMoveTo))
        {
          PersistentGameObject persistent = PersistentGameObject.Instance;
          List<UnitController> activateableUnits = new List<UnitController>();
          activateableUnits.Add(npcToMove);
          yield return persistent.StartCoroutine(CoroutineGetBestUnit(activateableUnits, null, (Action<AIOrders.UnitOrderAI>) (order =>
          {
            if (order == null)
              return;
            hexToMoveTo = order.HexToMoveTo;
          })));
        }
        if (hexToMoveTo == null)
        {
          DebugBehaviour.LogWarning("No hex to move to");
        }
        else
        {
          List<AStarNode> pathToDesiredHex = MovementLogic.GetPathFromHexToHex(npcToMove.CurrentHex, hexToMoveTo, potentialMoves, npcToMove.CanIgnoreMovementRules());
          if (pathToDesiredHex == null)
          {
            DebugBehaviour.LogWarning("Unable to find a path to desired hex");
          }
          else
          {
            yield return PersistentGameObject.Instance.StartCoroutine(CameraController.Instance.CoroutineAnimateFocusWorldPositionTo(npcToMove.transform.position, 0.7f));
            Coroutine moveCoroutine = PersistentGameObject.Instance.StartCoroutine(npcToMove.CoroutineMoveUnit(pathToDesiredHex));
            PersistentGameObject.Instance.StartCoroutine(CameraController.Instance.CoroutineTrackUnit(npcToMove));
            yield return moveCoroutine;
          }
        }
      }
    }
  }

  /// <summary>
  /// A limit of 0 or -1 means the game is not timed.
  /// </summary>
  protected bool IsTimedGame() => _roundLimit > 0;

  protected T GetOpponentWC<T>() where T : WinConditionBase
  {
    // Yields null, with a warning, when the opponent's win condition is not of type T.
    T opponentWinCondition = GameController.Instance.CurrentMission.GetWinConditionForPlayerID(_opponent.Data.ID) as T;
    if ((object) opponentWinCondition == null)
      DebugBehaviour.LogWarning("Opponent does not have the request win condition!");
    return opponentWinCondition;
  }

  /// <summary>
  /// A null element leaves the default; a failed parse logs an error.
  /// </summary>
  protected static void ParsePointGoal(XElement element, out int pointGoal, int defaultValue)
  {
    pointGoal = defaultValue;
    if (element == null)
      return;
    if (!FENVIBEXTools.TryParseInt(element.Element("PointGoal"), out pointGoal, defaultValue))
      DebugBehaviour.LogError("Unable to parse PointGoal");
  }
}

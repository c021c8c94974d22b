/*
 * Sets up a caravan-defense mission: caravan-marked hexes are sorted into a path by X coordinate,
 * and a hidden protected caravan unit is created on the first one. The player's score mirrors the
 * caravan's current HP, and the pip count is its max HP. The caravan's current hex is the single
 * goal, and distance maps always refresh on recalculation since the caravan moves.
 */
using System.Collections.Generic;
using System.Xml.Linq;

public class WinConditionCaravanDefense : WinConditionBase
{
  private UnitController _caravanUnit;
  private List<HexController> _caravanPath;

  public WinConditionCaravanDefense(XElement xmlElement)
    : base(xmlElement)
  {
  }

  public override void InitializeWinCondition(
    PlayerController player,
    PlayerController opponent)
  {
    // Base initialization runs before the caravan exists, so the first goal list is empty.
    base.InitializeWinCondition(player, opponent);
    _caravanPath = CalculateCaravanPath(new WinConditionCaravanDefense.CaravanPathSorter());
    _caravanUnit = CreateCaravan(_caravanPath[0], player.Data.ID);
    if (_scoreboardData != null)
      _scoreboardData.NumPips = _caravanUnit.UnitData.MaxHP;
    _caravanUnit.UnitHealthChanged += OnCaravanHealthChanged;
    _caravanUnit.UnitWillBeDestroyed += OnCaravanWillBeDestroyed;
    // Called once directly so the score starts at the caravan's current HP before any change
    // event.
    OnCaravanHealthChanged(_caravanUnit);
  }

  public static UnitController CreateCaravan(HexController startingHex, int playerId)
  {
    UnitController unit = UnitController.CreateUnit(UnitData.UnitType.Daqan_Caravan, playerId);
    unit.Initialize(startingHex, playerId);
    unit.gameObject.AddComponent<MissionUnitProtect>();
    unit.gameObject.SetActive(false);
    return unit;
  }

  /// <summary>
  /// The caravan's hex weight grows with the turn count, for example turn 2 gives (2 + 1) * 10 =
  /// 30; the next path hex ahead of the caravan weighs 1 less than its base weight.
  /// </summary>
  public override float GetHexWeight(HexController hex) => IsGoalHex(hex) ? (float) ((GameController.Instance.TurnCount + 1) * 10) : (WinConditionCaravanOffense.IsNextPathHex(hex, _caravanUnit.CurrentHex, _caravanPath) ? base.GetHexWeight(hex) - 1f : base.GetHexWeight(hex));

  protected override IList<HexController> FindGoalHexes()
  {
    List<HexController> goalHexes = new List<HexController>();
    if (_caravanUnit != null)
      goalHexes.Add(_caravanUnit.CurrentHex);
    return goalHexes;
  }

  protected override bool NeedToUpdateDistanceMaps() => true;

  public static List<HexController> CalculateCaravanPath(
    WinConditionCaravanDefense.CaravanPathSorter pathSorter)
  {
    // Returns null when no caravan hexes exist; otherwise the hexes run from lowest to highest X.
    HashSet<HexController> hexes = HexBoard.GetHexes(hex => hex != null && hex.HasComponent<MissionHexCaravan>());
    if (hexes == null || hexes.Count == 0)
      return null;
    List<HexController> pathHexes = new List<HexController>(hexes);
    pathHexes.Sort(pathSorter);
    return pathHexes;
  }

  private void OnCaravanHealthChanged(UnitController caravan)
  {
    _player.Data.Score = caravan.UnitData.CurrentHP;
    GameUIManager.Instance.UpdateScoreForPlayer(_player);
  }

  /// <summary>
  /// Unsubscribes both handlers so the destroyed caravan no longer updates the score.
  /// </summary>
  private void OnCaravanWillBeDestroyed(UnitController caravan)
  {
    _caravanUnit.UnitHealthChanged -= OnCaravanHealthChanged;
    _caravanUnit.UnitWillBeDestroyed -= OnCaravanWillBeDestroyed;
  }

  public class CaravanPathSorter : Comparer<HexController>
  {
    /// <summary>
    /// Orders by X only; hexes sharing an X compare equal, and since List.Sort is not stable their
    /// relative order is unspecified.
    /// </summary>
    public override int Compare(HexController x, HexController y) => x.Data.CoordinateX.CompareTo(y.Data.CoordinateX);
  }
}

/*
 * Runs a search mission in which a random subset of building hexes, as many as the point goal,
 * hides targets. At scoring, each building holding a living unit of the player is searched once:
 * targets add a point and mark their tent captured, other buildings mark it not captured, and
 * either way the building leaves the pool. Scoring is tracked against the opponent's id rather
 * than the player's own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

public class WinConditionBuildingSearch : WinConditionBase
{
  private HashSet<HexController> _potentialBuildings;
  private List<HexController> _targetBuildings;
  private int _pointGoal;

  public WinConditionBuildingSearch(XElement xmlElement)
    : base(xmlElement)
  {
    ParsePointGoal(xmlElement, out _pointGoal, 0);
  }

  public override void InitializeWinCondition(
    PlayerController player,
    PlayerController opponent)
  {
    // Gathered before the base call because base initialization calls FindGoalHexes, which copies
    // this set.
    _potentialBuildings = HexBoard.GetHexes(hex => hex != null && hex.HasComponent<TerrainBuilding>());
    _targetBuildings = new List<HexController>();
    // The goal is capped at the building count; an XML goal of 5 with 3 buildings becomes 3.
    if (_pointGoal > _potentialBuildings.Count)
    {
      DebugBehaviour.LogWarning("WinConditionBuildingSearch - We found " + _potentialBuildings.Count + " buildings but have a " + _pointGoal + " point goal from the XML. Setting min value");
      _pointGoal = _potentialBuildings.Count;
    }
    _scoreboardData.NumPips = _pointGoal;
    SelectRandomBuildings();
    base.InitializeWinCondition(player, opponent);
    // Overrides the base mask so scoring is tracked on the opponent's id.
    _bitShiftedPlayerIdToScoreOn = BitShiftPlayerId(_opponent.Data.ID);
  }

  public override float GetHexWeight(HexController hex) => IsGoalHex(hex) ? GetGoalWeightedHexScore(hex, _pointGoal) : base.GetHexWeight(hex);

  /// <summary>
  /// Returns a copy, so later removals from the pool do not change the goal list until it is
  /// recalculated.
  /// </summary>
  protected override IList<HexController> FindGoalHexes() => new List<HexController>(_potentialBuildings);

  public override IEnumerator CoroutineScoreTurn()
  {
    List<HexController> occupiedPotentialBuildings = null;
    foreach (HexController hex in _potentialBuildings)
    {
      if (ContainsUnitWithPlayerId(hex, _player.Data.ID))
      {
        if (occupiedPotentialBuildings == null)
          occupiedPotentialBuildings = new List<HexController>();
        occupiedPotentialBuildings.Add(hex);
      }
    }
    if (occupiedPotentialBuildings == null || occupiedPotentialBuildings.Count == 0)
      yield break;
    foreach (HexController searchedBuilding in occupiedPotentialBuildings)
    {
      MissionHexTent tentHex = searchedBuilding.GetComponent<MissionHexTent>();
      if (_targetBuildings.Contains(searchedBuilding))
      {
        if (tentHex != null)
          tentHex.CaptureHex(true);
        ++_player.Data.Score;
        GameUIManager.Instance.UpdateScoreForPlayer(_player);
      }
      else if (tentHex != null)
        tentHex.CaptureHex(false);
      // Removing the searched building from the pool stops it from being scored on a later turn.
      _potentialBuildings.Remove(searchedBuilding);
      yield return new WaitForSeconds(1f);
    }
    yield return new WaitForSeconds(1.5f);
  }

  /// <summary>
  /// Each pick is removed so it cannot be chosen twice, then all picks are returned so the pool
  /// again holds every building.
  /// </summary>
  private void SelectRandomBuildings()
  {
    for (int index = 0; index < _pointGoal; ++index)
    {
      HexController chosenBuilding = _potentialBuildings.GetRandomElementFENVIBEX<HexController>();
      _targetBuildings.Add(chosenBuilding);
      _potentialBuildings.Remove(chosenBuilding);
    }
    foreach (HexController targetBuilding in _targetBuildings)
      _potentialBuildings.Add(targetBuilding);
  }
}

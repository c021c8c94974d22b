/*
 * Offence side of the farmland mission, where the player scores by killing livestock. The pig and
 * sheep units found at initialisation are kept in a list, and a slot is set to null when that
 * animal dies. Goal hexes are the current hexes of the animals still listed. Each death reported
 * through the opponent's UnitDied event adds a point and triggers a game-over check. Each scoring
 * turn sets the score from how many goal hexes remain.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;

public class WinConditionFarmlandsOffense : WinConditionBase
{
	private int _pointGoal;

	private List<UnitController> _livestockUnits = new List<UnitController>();

	public WinConditionFarmlandsOffense(XElement xmlElement) : base(xmlElement)
	{
		// The last argument, 5, is passed as the default point goal.
		WinConditionBase.ParsePointGoal(xmlElement, out _pointGoal, 5);
	}

	public override void InitializeWinCondition(PlayerController player, PlayerController opponent)
	{
		base.InitializeWinCondition(player, opponent);
		_livestockUnits = new List<UnitController>();
		_livestockUnits.AddRangeSafe(UnitManager.FindUnits((UnitController unit) => unit != null && (unit.UnitData.UnitID == UnitData.UnitType.Daqan_Livestock_Pig || unit.UnitData.UnitID == UnitData.UnitType.Daqan_Livestock_Sheep)));
		_scoreboardData.NumPips = _pointGoal;
		// Removing before adding means a repeated initialisation cannot subscribe the handler
		// twice.
		_opponent.UnitDied -= OnOpponentUnitDeath;
		_opponent.UnitDied += OnOpponentUnitDeath;
	}

	public override void Cleanup()
	{
		base.Cleanup();
		if (_opponent != null)
		{
			_opponent.UnitDied -= OnOpponentUnitDeath;
		}
		if (_livestockUnits != null)
		{
			_livestockUnits.Clear();
			_livestockUnits = null;
		}
	}

	public override IEnumerator CoroutineScoreTurn()
	{
		// Example: a goal of 5 with 3 livestock hexes left gives a score of 2.
		_player.Data.Score = _pointGoal - _goalHexes.Count;
		GameUIManager.Instance.UpdateScoreForPlayer(_player);
		yield return null;
	}

	protected override IList<HexController> FindGoalHexes()
	{
		List<HexController> list = new List<HexController>();
		if (_livestockUnits != null)
		{
			for (int i = 0; i < _livestockUnits.Count; i++)
			{
				if (_livestockUnits[i] != null)
				{
					list.Add(_livestockUnits[i].CurrentHex);
				}
			}
		}
		return list;
	}

	private void OnOpponentUnitDeath(UnitController dyingUnit)
	{
		if (_livestockUnits.Contains(dyingUnit))
		{
			int index = _livestockUnits.IndexOf(dyingUnit);
			// The slot is nulled rather than removed, so the other entries keep their indexes and
			// FindGoalHexes skips this one.
			_livestockUnits[index] = null;
			FindGoalHexes();
			_player.Data.Score++;
			GameUIManager.Instance.UpdateScoreForPlayer(_player);
			GameController.Instance.CheckGameOver();
		}
	}
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// Defense scenario: the player scores one point per peasant that reaches row 0, with a goal of
/// five by default.
/// </summary>
public class WinCondition10ADefense : WinConditionDeathmatch
{
	#region Private Member Variables

	/// <summary>
	/// Row 0 is the board edge that peasants leave from.
	/// </summary>
	private const int				kDestinationRow		= 0;

	private List<UnitController>	_refugees;

	private int						_pointGoal;
	
	#endregion // Private Member Variables

	#region Contructors

	public WinCondition10ADefense(XElement xmlElement)
		: base(xmlElement)
	{
		ParsePointGoal(xmlElement, out _pointGoal, 5);

		// set the scoreboard data
		if (_scoreboardData != null)
		{
			_scoreboardData.NumPips = _pointGoal;
		} // end if
	} // end Contructors

	#endregion // Contructors

	#region Public Member Methods

	/// <summary>
	/// Initializes the win condition.
	/// </summary>
	/// <param name="player">Player.</param>
	/// <param name="opponent">Opponent.</param>
	public override void InitializeWinCondition(PlayerController player, PlayerController opponent)
	{
		// acquire all refugee units once
		ICollection<UnitController> refugees = UnitManager.FindUnits(
			unit =>
		{
			return IsPeasant(unit);
		});
		
		// When no list is made, scoring does nothing.
		if (refugees != null)
		{
			_refugees = new List<UnitController>(refugees);
		} // end if

		// initialize the base class
		base.InitializeWinCondition(player, opponent);

		// Overrides the base setting so scoring is keyed to the opponent id.
		_bitShiftedPlayerIdToScoreOn = BitShiftPlayerId(opponent.Data.ID);

		// add important hex markers
		AddImportantHexes();

	} // end InitializeWinCondition

	#region IWinCondition Members

	/// <summary>
	/// Coroutines to score turn.
	/// </summary>
	public override IEnumerator CoroutineScoreTurn()
	{
		// refugee scoring
		int refugeesScored = 0;
		// Waits until every peasant has left before adding the score.
		yield return PersistentGameObject.Instance.StartCoroutine(CoroutineScoreRefugees(_refugees, (numScored) =>
		                                                                                  {
																						    refugeesScored = numScored;
		}));
		
		// score for refugees
		if (refugeesScored > 0)
		{
			_player.Data.Score += refugeesScored;
			
			// update player score
			GameUIManager.Instance.UpdateScoreForPlayer(_player);
			// Pause so the score update shows before the turn goes on.
			yield return new WaitForSeconds(2.0f);
		} // end if
	} // end CoroutineScoreTurn

	#endregion // IWinCondition Members

	#endregion // Public Member Methods

	#region Private Member Methods

	/// <summary>
	/// Adds the important hexes.
	/// </summary>
	private void AddImportantHexes()
	{
		// acquire end zone hexes
		HashSet<HexController> endZoneHexs = HexBoard.GetHexes(
			hex =>
		{
			// Every hex in row 0 becomes an end zone.
			return hex != null && hex.Data != null && hex.Data.CoordinateZ == kDestinationRow;
		});
		
		// allow each hex access to ImportantHex functionality
		foreach (HexController hex in endZoneHexs)
		{
			hex.gameObject.AddComponent<MissionHexEndZone>();
		} // end foreach
	} // end AddImportantHexes

	/// <summary>
	/// Scores the refugees.
	/// </summary>
	/// <returns>The refugees.</returns>
	/// <param name="scoringCallback">Scoring callback.</param>
	public static IEnumerator CoroutineScoreRefugees(IList<UnitController> refugees, Action<int> scoringCallback)
	{

		if (refugees == null)
		{
			yield break;
		} // end if

		int refugeesScored = 0;
		// Off-board peasants stay in the list with no hex, so the null check stops them scoring
		// again.
		for (int index = 0; index < refugees.Count; index++)
		{
			// scoring refugees
			if (refugees[index] != null && refugees[index].CurrentHex != null &&
			    refugees[index].CurrentHex.Data.CoordinateZ == kDestinationRow)
			{
				++refugeesScored;
				
				// spawn vp effect
				EffectBase effect = EffectFactory.Create(EffectType.VPGained, refugees[index].transform.position);
				AudioController.Play(SoundHookID.Mission_CaravanVP);
				PersistentGameObject.Instance.StartCoroutine(EffectBase.CoroutineWaitForEffectCompletion(effect));
			
				// last refugee, wait for scoring to perform decrement
				if (index == refugees.Count - 1)
				{
					yield return PersistentGameObject.Instance.StartCoroutine(CoroutineMoveUnitOffBoard(refugees[index]));	
				} // end if
				else
				{
					PersistentGameObject.Instance.StartCoroutine(CoroutineMoveUnitOffBoard(refugees[index]));
				} // end if else
			} // end if
		} // end for

		// attempt to invoke scoring callback
		if (scoringCallback != null)
		{
			scoringCallback(refugeesScored);
		} // end if

	} // end ScoreRefugees

	/// <summary>
	/// Coroutines to move unit off board.
	/// </summary>
	/// <returns>The move unit off board.</returns>
	/// <param name="unit">Unit.</param>
	private static IEnumerator CoroutineMoveUnitOffBoard(UnitController unit)
	{
		if (unit == null)
		{
			yield break;
		} // end if
		
		Vector3 startingPos = unit.transform.position;
		// Slides ten units toward negative z before removing the unit from play.
		Vector3 goalPosition = startingPos + 10f * Vector3.back;
		yield return PersistentGameObject.Instance.StartCoroutine(UnitController.CoroutineMoveUnitOffGrid(unit, startingPos, goalPosition));
		unit.RemoveFromPlay();
		
		yield return null;
		
	} // end CoroutineMoveUnitOffBoard

	/// <summary>
	/// Gets the edge hex assuming the column for pathfinding.
	/// </summary>
	/// <returns>The end hex.</returns>
	/// <param name="startHex">Start hex.</param>
	private static HexController GetEdgeHex(HexController startHex)
	{
		if (startHex == null)
		{
			return null;
		} // end if
		
		// acquire the edge hex assuming starting hex is even
		int coordinateX = startHex.Data.CoordinateX;
		if (coordinateX % 2 == 1)
		{
			coordinateX -= 1;
		} // end if
		
		return HexBoard.GetHex(coordinateX, kDestinationRow);
		
	} // end GetEdgeHex

	/// <summary>
	/// Determines whether this unit is of peasant type.
	/// </summary>
	/// <returns><c>true</c> if this instance is peasant the specified unit; otherwise, <c>false</c>.</returns>
	/// <param name="unit">Unit.</param>
	private static bool IsPeasant(UnitController unit)
	{
		if (unit == null)
		{
			return false;
		} // end if
		
		return (unit.UnitData.UnitID == UnitData.UnitType.Daqan_Peasant);
		
	} // end IsPeasant
	
	#endregion // Private Member Methods

	#region Nested Classes

	/// <summary>
	/// Orders peasants by path length to row 0, nearest first.
	/// </summary>
	private class RefugeeSorter : Comparer<UnitController>
	{
		private const int kEdgeIndex = 0;

		private HashSet<HexController>		_searchSpace		= new HashSet<HexController>();

		public RefugeeSorter()
		{
		} // end Constructor

		public override int Compare(UnitController x, UnitController y)
		{
			int distX = GetDistanceToEdge(x);
			int distY = GetDistanceToEdge(y);
			
			return distX.CompareTo(distY);
		} // end Compare

		private int GetDistanceToEdge(UnitController unit)
		{
			if (unit == null)
			{
				// Null units and units with no path sort last.
				return int.MaxValue;
			} // end if

			HexController start = unit.CurrentHex;

			// Units already on the edge get distance 0.
			if (start.Data.CoordinateZ == kDestinationRow)
			{
				return kDestinationRow;
			} // end if

			// clear current search space
			_searchSpace.Clear();
			_searchSpace = HexBoard.GetHexes(
				hex =>
			{
				// The path may only go toward row 0 through hexes the unit can enter.
				return (hex != null && hex.Data.CoordinateZ <= start.Data.CoordinateZ && hex.CanUnitOccupy(unit));
			});

			HexController end = GetEdgeHex(start);
			List<AStarNode> path = MovementLogic.GetPathFromHexToHex(start, end, _searchSpace, ignoreMovementRules:true);

			// exit gracefully if there is no valid path
			if (path == null)
			{
				return int.MaxValue;
			} // end if
			
			return path.Count;
		} // end GetDistanceToEdge
		
	} // end class

	#endregion // Nested Classes

	
} // end WinCondition10ADefense

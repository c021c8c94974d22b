using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;

/// <summary>
/// Offense scenario: one point per marked target killed, with a goal of five by default.
/// </summary>
public class WinCondition10AOffense : WinConditionAssassination
{
	#region Private Member Variables

	private int			_pointGoal;

	#endregion // Private Member Variables

	#region Constructors

	public WinCondition10AOffense(XElement element)
		: base(element)
	{
		ParsePointGoal(element, out _pointGoal, 5);

		// set the scoreboard data
		if (_scoreboardData != null)
		{
			_scoreboardData.NumPips = _pointGoal;
		} // end if

	} // end Constructors

	#endregion // Constructors

	#region Public Member Methods

	/// <summary>
	/// Initializes the win condition.
	/// </summary>
	/// <param name="player">Player.</param>
	/// <param name="opponent">Opponent.</param>
	public override void InitializeWinCondition(PlayerController player, PlayerController opponent)
	{
		base.InitializeWinCondition(player, opponent);
	} // end InitializeWinCondition

	#region IWinCondition Members

	/// <summary>
	/// Scores the turn.
	/// </summary>
	public override IEnumerator CoroutineScoreTurn()
	{
		// Resets the score to confirmed kills, replacing the increments from deaths.
		_player.Data.Score = _confirmedKills;

		yield return null;
	} // end ScoreTurn

	/// <summary>
	/// Gets the hex weight.
	/// </summary>
	/// <returns>The hex weight.</returns>
	/// <param name="hex">Hex.</param>
	public override float GetHexWeight(HexController hex)
	{
		return GetGoalWeightedHexScore(hex, _pointGoal);
	} // end GetHexWeight

	#endregion // IWinCondition Members

	#endregion // Public Member Methods

	#region Private Member Methods

	protected override void OnOpponentUnitDied(UnitController target)
	{
		// Kills of units that are not targets score nothing and skip the base handler.
		if (!_targets.Contains(target))
		{
			return;
		} // end if

		// Scored before the base call so the UI shows the new total.
		_player.Data.Score++;

		GameUIManager.Instance.UpdateScoreForPlayer(_player);

		base.OnOpponentUnitDied(target);
	} // end OnOpponentUnitDied

	#endregion // Private Member Methods
} // end WinCondition10AOffense

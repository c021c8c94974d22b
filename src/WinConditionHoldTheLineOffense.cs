/*
 * Offence side of hold-the-line, with two modes. While the player has at least as many units as
 * the point goal, it can win by crossing. In that mode end-zone hexes are the goals, the score is
 * the number of the player's units standing in them, and the AI is steered toward them. Once the
 * unit count drops below the goal, the condition switches permanently to deathmatch rules. The
 * scoreboard is then hidden and rebuilt without score data.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

public class WinConditionHoldTheLineOffense : WinConditionDeathmatch
{
	private int _pointGoal;

	/// <summary>
	/// Set only by FallbackToDeathmatch and never cleared, so the switch is one-way.
	/// </summary>
	private bool _isOnDeathmatchFallback;

	public WinConditionHoldTheLineOffense(XElement xmlElement)
		: base(xmlElement)
	{
		// With the default goal of 0, any unit count satisfies CanWinByCrossing.
		ParsePointGoal(xmlElement, out _pointGoal, 0);
		if (_scoreboardData != null)
		{
			_scoreboardData.NumPips = _pointGoal;
		}
	}

	public override void InitializeWinCondition(PlayerController player, PlayerController opponent)
	{
		base.InitializeWinCondition(player, opponent);
		_bitShiftedPlayerIdToScoreOn = BitShiftPlayerId(opponent.Data.ID);
	}

	protected override IList<HexController> FindGoalHexes()
	{
		if (CanWinByCrossing())
		{
			return new List<HexController>(HexBoard.GetHexes((HexController hex) => (bool)hex && hex.HasComponent<MissionHexEndZone>()));
		}
		return base.FindGoalHexes();
	}

	public override float GetHexWeight(HexController hex)
	{
		float weight = 0f;
		if (CanWinByCrossing())
		{
			if (IsGoalHex(hex))
			{
				// Adding one keeps the division defined for hexes on the opponent's edge. At
				// distance 0 the term is 1; at distance 3 it is 0.25.
				int edgeDistance = HexHelper.DistanceToPlayerEdge(hex, _opponent.Data.ID) + 1;
				weight = 1f / edgeDistance;
				// Capping the score at goal minus one keeps the denominator at least 1. With a
				// goal of 3, this term is 1 at score 0, 1.5 at score 1, and 3 at score 2 or
				// higher.
				weight += (float)_pointGoal / (_pointGoal - Mathf.Min(_player.Data.Score, _pointGoal - 1));
				if (hex.Data.IsEmpty)
				{
					weight *= 4f;
				}
			}
		}
		else if (IsGoalHex(hex) && ContainsUnitWithPlayerId(hex, _opponent.Data.ID))
		{
			// In deathmatch mode, an opponent-held goal hex gets 10 divided by the opponent's unit
			// count, so each target weighs more as the opponent shrinks. Like the crossing
			// weights, it is then scaled by 10 below.
			weight = 10f / _opponent.UnitCount;
		}
		return weight * 10f;
	}

	public override IEnumerator CoroutineScoreTurn()
	{
		if (!CanWinByCrossing())
		{
			FallbackToDeathmatch();
		}
		else
		{
			IList<UnitController> unitsInZone = GetUnitsInHexes(_goalHexes, _player.Data.ID);
			// The score is set to the current count each turn rather than added to.
			_player.Data.Score = ((unitsInZone != null) ? unitsInZone.Count : 0);
			GameUIManager.Instance.UpdateScoreForPlayer(_player);
			if (unitsInZone == null || unitsInZone.Count == 0)
			{
				yield break;
			}
			List<Vector3> unitPositions = new List<Vector3>(unitsInZone.Count);
			for (int i = 0; i < unitsInZone.Count; i++)
			{
				unitPositions.Add(unitsInZone[i].transform.position);
			}
			yield return PersistentGameObject.Instance.StartCoroutine(CameraController.Instance.CoroutineFrameBattlefield(unitPositions, 0.5f));
			foreach (UnitController unit in unitsInZone)
			{
				EffectFactory.Create(EffectType.VPGained, unit.transform.position);
			}
			AudioController.Play(SoundHookID.Mission_CaravanVP);
		}
		// Reached after the fallback starts or after the effects play, but not when the zone holds
		// none of the player's units.
		yield return new WaitForSeconds(0.5f);
	}

	public override bool WillScoreThisTurn(UnitController unit)
	{
		if (CanWinByCrossing())
		{
			return _goalHexes.Contains(unit.CurrentHex);
		}
		return base.WillScoreThisTurn(unit);
	}

	public override bool ShouldHoldAttack(UnitController unit)
	{
		if (CanWinByCrossing())
		{
			return _goalHexes.Contains(unit.CurrentHex);
		}
		return false;
	}

	protected override bool NeedToUpdateDistanceMaps()
	{
		return !CanWinByCrossing();
	}

	private bool CanWinByCrossing()
	{
		return _player.UnitCount >= _pointGoal;
	}

	protected override void OnFriendlyUnitDied(UnitController unit)
	{
		// After the fallback, the score is no longer tracked from the zone.
		if (_isOnDeathmatchFallback)
		{
			return;
		}
		IList<UnitController> unitsInHexes = GetUnitsInHexes(_goalHexes, _player.Data.ID);
		_player.Data.Score = ((unitsInHexes != null) ? unitsInHexes.Count : 0);
		if (!CanWinByCrossing())
		{
			FallbackToDeathmatch();
		}
		GameUIManager.Instance.UpdateScoreForPlayer(_player);
	}

	private void FallbackToDeathmatch()
	{
		if (!_isOnDeathmatchFallback)
		{
			_isOnDeathmatchFallback = true;
			// Not awaited, so the caller carries on while the scoreboard hides.
			PersistentGameObject.Instance.StartCoroutine(CoroutineFallbackToDeathmatch());
		}
	}

	private IEnumerator CoroutineFallbackToDeathmatch()
	{
		GameUIPlayerArea playerArea = GameUIManager.Instance.GetPlayerAreaForPlayer(_player);
		if ((bool)playerArea)
		{
			yield return PersistentGameObject.Instance.StartCoroutine(playerArea.Scoreboard.CoroutineHideScoreboard());
			if (_scoreboardData != null)
			{
				// The data is cleared before Initialize, so the scoreboard is rebuilt for this
				// condition with no scoreboard data.
				_scoreboardData = null;
				playerArea.Scoreboard.Initialize(this);
			}
		}
	}
}

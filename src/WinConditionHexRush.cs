/*
 * Scores the player for reaching rush hexes. The set of hexes with a MissionHexRush component is
 * built at initialisation. Each scoring turn, every rush hex holding one of the player's units is
 * captured, shown with a point effect, worth one point and removed from the set. Captured hexes
 * leave the set, so the goals shrink over the game, and distance maps are always asked to refresh.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

public class WinConditionHexRush : WinConditionBase
{
	private HashSet<HexController> _rushHexes;

	private int _pointGoal;

	public WinConditionHexRush(XElement missionXml)
		: base(missionXml)
	{
		// A null XML leaves the point goal at zero and does not set the scoreboard pip count.
		if (missionXml == null)
		{
			return;
		}
		ParsePointGoal(missionXml, out _pointGoal, 3);
		_scoreboardData.NumPips = _pointGoal;
	}

	public override void InitializeWinCondition(PlayerController player, PlayerController opponent)
	{
		_rushHexes = HexBoard.GetHexes((HexController hex) => (bool)hex && hex.HasComponent<MissionHexRush>());
		base.InitializeWinCondition(player, opponent);
		_bitShiftedPlayerIdToScoreOn = BitShiftPlayerId(_opponent.Data.ID);
	}

	public override float GetHexWeight(HexController hex)
	{
		return GetGoalWeightedHexScore(hex, _pointGoal);
	}

	public override IEnumerator CoroutineScoreTurn()
	{
		// Matches are collected first because _rushHexes cannot be changed while it is being
		// enumerated.
		List<HexController> hexesToScore = null;
		foreach (HexController rushHex in _rushHexes)
		{
			if (ContainsUnitWithPlayerId(rushHex, _player.Data.ID))
			{
				if (hexesToScore == null)
				{
					hexesToScore = new List<HexController>();
				}
				hexesToScore.Add(rushHex);
			}
		}
		if (hexesToScore == null || hexesToScore.Count == 0)
		{
			yield break;
		}
		AudioController.Play(SoundHookID.Building_SignalFire);
		foreach (HexController hexToScore in hexesToScore)
		{
			MissionHexRush component = hexToScore.GetComponent<MissionHexRush>();
			if (component != null)
			{
				component.CaptureHex();
			}
			EffectBase effect = EffectFactory.Create(EffectType.VPGained, hexToScore.transform.position);
			// The effect coroutine is not awaited, so all effects play together and only the
			// two-second wait below holds the turn.
			PersistentGameObject.Instance.StartCoroutine(EffectBase.CoroutineWaitForEffectCompletion(effect));
			_player.Data.Score++;
			_rushHexes.Remove(hexToScore);
		}
		GameUIManager.Instance.UpdateScoreForPlayer(_player);
		yield return new WaitForSeconds(2f);
	}

	protected override bool NeedToUpdateDistanceMaps()
	{
		return true;
	}

	protected override IList<HexController> FindGoalHexes()
	{
		return new List<HexController>(_rushHexes);
	}
}

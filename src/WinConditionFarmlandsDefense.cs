using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;

/// <summary>
/// Victory rule in which the player survives until the round limit while livestock marked for
/// protection are the opponent's targets.
/// </summary>
public class WinConditionFarmlandsDefense : WinConditionBase
{
	public WinConditionFarmlandsDefense(XElement xmlElement) : base(xmlElement)
	{
		// One scoreboard pip per round survived.
		_scoreboardData.NumPips = _roundLimit;
	}

	public override void InitializeWinCondition(PlayerController player, PlayerController opponent)
	{
		base.InitializeWinCondition(player, opponent);
		List<UnitController> list = new List<UnitController>();
		IEnumerable<UnitController> enumerable = UnitManager.FindUnits((UnitController unit) => unit != null && (unit.UnitData.UnitID == UnitData.UnitType.Daqan_Livestock_Pig || unit.UnitData.UnitID == UnitData.UnitType.Daqan_Livestock_Sheep));
		if (enumerable != null)
		{
			list.AddRangeSafe(enumerable);
		}
		if (list != null)
		{
			foreach (UnitController item in list)
			{
				// Each livestock unit is tagged for protection and activated so that it can be
				// found as a goal and can wander.
				item.gameObject.AddComponent<MissionUnitProtect>();
				item.gameObject.SetActive(true);
			}
		}
		NPCWanderController.Instance.AddWanderNPCs(list);
		// Score is credited against the opponent's player id.
		_bitShiftedPlayerIdToScoreOn = BitShiftPlayerId(_opponent.Data.ID);
	}

	protected override IList<HexController> FindGoalHexes()
	{
		List<HexController> list = new List<HexController>();
		if (list != null)
		{
			IEnumerable<UnitController> enumerable = UnitManager.FindUnits((UnitController unit) => unit != null && !unit.UnitData.IsDead && unit.HasComponent<MissionUnitProtect>());
			if (enumerable != null)
			{
				foreach (UnitController item in enumerable)
				{
					// AddUniqueItem keeps a hex shared by two animals from being counted twice.
					list.AddUniqueItem(item.CurrentHex);
				}
			}
		}
		return list;
	}

	protected override bool ExceededRoundLimit()
	{
		// The player's score counts rounds survived, so the limit is reached when the score equals
		// the round limit.
		return _player.Data.Score >= _roundLimit;
	}

	public override IEnumerator CoroutineScoreTurn()
	{
		_player.Data.Score++;
		GameUIManager.Instance.UpdateScoreForPlayer(_player);
		yield break;
	}
}

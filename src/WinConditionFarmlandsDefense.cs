/*
 * Defence side of a farmland mission. Every pig or sheep unit is tagged with a protection
 * component, activated and handed to the wandering-NPC controller. The hexes of living tagged
 * units serve as goal hexes. The player gains one point per scoring turn, and the round limit,
 * which also sizes the scoreboard, counts as exceeded once that score reaches it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;

public class WinConditionFarmlandsDefense : WinConditionBase
{
	public WinConditionFarmlandsDefense(XElement xmlElement) : base(xmlElement)
	{
		_scoreboardData.NumPips = _roundLimit;
	}

	public override void InitializeWinCondition(PlayerController player, PlayerController opponent)
	{
		base.InitializeWinCondition(player, opponent);
		List<UnitController> livestock = new List<UnitController>();
		// This search does not filter out dead units, unlike the protected-unit search in
		// FindGoalHexes.
		IEnumerable<UnitController> foundLivestock = UnitManager.FindUnits((UnitController unit) => unit != null && (unit.UnitData.UnitID == UnitData.UnitType.Daqan_Livestock_Pig || unit.UnitData.UnitID == UnitData.UnitType.Daqan_Livestock_Sheep));
		if (foundLivestock != null)
		{
			livestock.AddRangeSafe(foundLivestock);
		}
		if (livestock != null)
		{
			foreach (UnitController animal in livestock)
			{
				animal.gameObject.AddComponent<MissionUnitProtect>();
				animal.gameObject.SetActive(true);
			}
		}
		NPCWanderController.Instance.AddWanderNPCs(livestock);
		_bitShiftedPlayerIdToScoreOn = BitShiftPlayerId(_opponent.Data.ID);
	}

	protected override IList<HexController> FindGoalHexes()
	{
		List<HexController> goalHexes = new List<HexController>();
		if (goalHexes != null)
		{
			IEnumerable<UnitController> protectedUnits = UnitManager.FindUnits((UnitController unit) => unit != null && !unit.UnitData.IsDead && unit.HasComponent<MissionUnitProtect>());
			if (protectedUnits != null)
			{
				foreach (UnitController protectedUnit in protectedUnits)
				{
					// Goal hexes are recomputed from where the protected units stand now, so they
					// follow the animals as they wander.
					goalHexes.AddUniqueItem(protectedUnit.CurrentHex);
				}
			}
		}
		return goalHexes;
	}

	protected override bool ExceededRoundLimit()
	{
		// With a limit of 5, the fifth scoring turn raises Score to 5 and the limit counts as
		// exceeded.
		return _player.Data.Score >= _roundLimit;
	}

	public override IEnumerator CoroutineScoreTurn()
	{
		_player.Data.Score++;
		GameUIManager.Instance.UpdateScoreForPlayer(_player);
		yield break;
	}
}

/*
 * Deathmatch variant where the player guards the end-zone hexes. Initialisation records the end
 * zone and, from it, the bottleneck hexes along its border. While no opponent unit is inside the
 * zone, units on bottlenecks hold their attacks and goal hexes follow deathmatch rules. Once the
 * opponent enters, end-zone hexes holding live opponent units become the goals.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

public class WinConditionHoldTheLineDefense : WinConditionDeathmatch
{
	private List<HexController> _surroundHexesList;

	private List<HexController> _endZoneHexes;

	private List<HexController> _bottleneckHexes;

	public WinConditionHoldTheLineDefense(XElement xmlElement)
		: base(xmlElement)
	{
		// Reusable buffer for neighbour lookups. A capacity of seven covers a hex and its six
		// neighbours.
		_surroundHexesList = new List<HexController>(7);
		if (_scoreboardData != null)
		{
			_scoreboardData.NumPips = _roundLimit;
		}
	}

	public override void InitializeWinCondition(PlayerController player, PlayerController opponent)
	{
		_endZoneHexes = new List<HexController>(HexBoard.GetHexes((HexController hex) => (bool)hex && hex.HasComponent<MissionHexEndZone>()));
		// IsBottleneckHex reads _endZoneHexes, so this list must be built after the end-zone list.
		_bottleneckHexes = new List<HexController>(HexBoard.GetHexes((HexController hex) => IsBottleneckHex(hex)));
		base.InitializeWinCondition(player, opponent);
		// Scores on player id 1, whichever controller is passed as the opponent.
		_bitShiftedPlayerIdToScoreOn = BitShiftPlayerId(1);
	}

	protected override IList<HexController> FindGoalHexes()
	{
		if (HasUnitsInEndZone(_opponent.Data.ID))
		{
			List<HexController> goalHexes = new List<HexController>();
			IEnumerable<UnitController> allUnits = _opponent.GetAllUnits();
			if (allUnits != null)
			{
				goalHexes.AddRangeSafe(from unit in allUnits
					where !unit.UnitData.IsDead && _endZoneHexes.Contains(unit.CurrentHex)
					select unit.CurrentHex);
			}
			return goalHexes;
		}
		return base.FindGoalHexes();
	}

	public override bool ShouldHoldAttack(UnitController unit)
	{
		if (_bottleneckHexes.Contains(unit.CurrentHex))
		{
			return !HasUnitsInEndZone(_opponent.Data.ID);
		}
		return false;
	}

	private bool IsBottleneckHex(HexController hex)
	{
		if (hex == null)
		{
			return false;
		}
		if (_endZoneHexes.Contains(hex))
		{
			return false;
		}
		// A hex with any terrain that cannot be entered is never a bottleneck.
		if (!hex.GetComponents<TerrainBase>().All((TerrainBase mod) => mod.CanEnter))
		{
			return false;
		}
		_surroundHexesList.Clear();
		HexBoard.AddNeighborHexes(hex, 1, _surroundHexesList, (HexController neighborHex) => neighborHex != null && neighborHex != hex);
		// A bottleneck touches the end zone without being surrounded by it. For example, a hex
		// with two end-zone neighbours and four others qualifies, but one whose neighbours are all
		// in the zone does not.
		if (_surroundHexesList.Any((HexController neighborHex) => _endZoneHexes.Contains(neighborHex)))
		{
			return _surroundHexesList.Any((HexController neighborHex) => !_endZoneHexes.Contains(neighborHex));
		}
		return false;
	}

	private bool HasUnitsInEndZone(int playerId)
	{
		IList<UnitController> unitsInHexes = GetUnitsInHexes(_endZoneHexes, playerId);
		if (unitsInHexes != null)
		{
			return unitsInHexes.Count > 0;
		}
		return false;
	}
}

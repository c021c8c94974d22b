/*
 * Defends rush hexes under deathmatch rules. Goal hexes are the rush hexes that hold an opponent
 * unit and are not yet lit. When none qualify, the deathmatch goal hexes are used instead.
 */
using System.Collections.Generic;
using System.Xml.Linq;

public class WinConditionHexRushDefense : WinConditionDeathmatch
{
	private IEnumerable<HexController> _fireHexes;

	public WinConditionHexRushDefense(XElement missionXml)
		: base(missionXml)
	{
	}

	public override void InitializeWinCondition(PlayerController player, PlayerController opponent)
	{
		_fireHexes = HexBoard.GetHexes((HexController hex) => (bool)hex && hex.HasComponent<MissionHexRush>());
		base.InitializeWinCondition(player, opponent);
	}

	protected override IList<HexController> FindGoalHexes()
	{
		// Stays null until a hex qualifies, and a null list is what sends the method to the base
		// fallback below.
		List<HexController> goalHexes = null;
		foreach (HexController fireHex in _fireHexes)
		{
			if (!ContainsUnitWithPlayerId(fireHex, _opponent.Data.ID))
			{
				continue;
			}
			MissionHexRush rushMod = fireHex.GetComponent<MissionHexRush>();
			if (rushMod == null || rushMod.IsLit)
			{
				continue;
			}
			if (goalHexes == null)
			{
				goalHexes = new List<HexController>();
			}
			goalHexes.Add(fireHex);
		}
		if (goalHexes != null)
		{
			return goalHexes;
		}
		return base.FindGoalHexes();
	}
}

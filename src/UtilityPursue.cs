using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Advance for a unit with Pursue: besides the evacuated hex, it may go on to any hex it can reach
/// from there within its pursuit level (the highest ModifierCombatPursue on it). The move always
/// passes through the evacuated hex.
/// </summary>
public class UtilityPursue : UtilityAdvance
{
	#region UtilityAdvance Overrides

	protected override HashSet<HexController> GetDestinations()
	{
		int pursuitLevel = 0;
		ModifierCombatPursue[] pursueMods = _unit.GetModifiersFast<ModifierCombatPursue>();
		if (pursueMods != null)
		{
			foreach (ModifierCombatPursue mod in pursueMods)
			{
				if (mod != null)
				{
					pursuitLevel = Mathf.Max(pursuitLevel, mod.PursuitLevel);
				}
			}
		}

		HashSet<HexController> destinations = MovementLogic.GetPotentialMoveHexesForUnit(_unit, _evacuatedHex, pursuitLevel);
		if (destinations == null)
		{
			destinations = new HashSet<HexController>();
		}

		destinations.Add(_evacuatedHex);
		destinations.Remove(_unit.CurrentHex);
		return destinations;
	}

	protected override HexController ChooseForAI()
	{
		return AIUtilityLogic.PerformPursue(_unit, _destinations);
	}

	protected override List<AStarNode> GetPathTo(HexController destination)
	{
		if (destination == _evacuatedHex)
		{
			return base.GetPathTo(destination);
		}

		List<AStarNode> path = new List<AStarNode> { _unit.CurrentHex.Node };
		List<AStarNode> pursuitPath = MovementLogic.GetPathFromHexToHex(_evacuatedHex, destination, _destinations, _unit.CanIgnoreMovementRules());
		if (pursuitPath == null)
		{
			DebugBehaviour.LogWarning("UtilityPursue - No path from " + _evacuatedHex + " to " + destination + ", advancing only");
			return base.GetPathTo(_evacuatedHex);
		}

		path.AddRange(pursuitPath);
		return path;
	}

	#endregion
}

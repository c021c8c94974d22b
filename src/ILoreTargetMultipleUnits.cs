using System.Collections.Generic;

/**
 * An interface for a Lore card whose effect lands on several units at once. Target holds the units
 * chosen for the card; the AI fills it with every unit the card could reach before it plans
 * around the card.
 */
public interface ILoreTargetMultipleUnits : ILoreTarget<IEnumerable<UnitController>>
{
}

/// <summary>
/// The chosen-unit handling shared by every multi-unit lore card, kept in their Target.
/// </summary>
public static class LoreTargetMultipleUnitsExtensions
{
	/// <summary>
	/// Leaves the card with no chosen units.
	/// </summary>
	public static void ClearChosenUnits(this ILoreTargetMultipleUnits card)
	{
		card.Target = new List<UnitController>();
	}

	/// <summary>
	/// Chooses every unit of the current player that the card can be played on.
	/// </summary>
	public static void AddAllPossibleUnits(this ILoreTargetMultipleUnits card)
	{
		List<UnitController> chosenUnits = new List<UnitController>();
		if (card.Target != null)
		{
			chosenUnits.AddRange(card.Target);
		}

		LoreCardBase loreCard = card as LoreCardBase;
		IEnumerable<UnitController> playerUnits = GameController.Instance.CurrentPlayer.GetAllUnits();
		if (loreCard != null && playerUnits != null)
		{
			foreach (UnitController unit in playerUnits)
			{
				if (loreCard.CanBePlayedOnUnit(unit) && !chosenUnits.Contains(unit))
				{
					chosenUnits.Add(unit);
				}
			}
		}

		card.Target = chosenUnits;
	}
}

/// <summary>
/// Tells the AI when a multi-unit lore card has come apart: none of the units chosen for it can
/// take it any more (they died or no longer qualify), so planning around the card is pointless.
/// </summary>
public static class CardInDisarrayHelper
{
	public static bool IsCardInDisarray(ILoreTargetMultipleUnits card)
	{
		LoreCardBase loreCard = card as LoreCardBase;
		if (loreCard == null || card.Target == null)
		{
			return true;
		}

		foreach (UnitController unit in card.Target)
		{
			if (loreCard.CanBePlayedOnUnit(unit))
			{
				return false;
			}
		}

		return true;
	}
}

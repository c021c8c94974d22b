/**
 * An interface for a Lore card that does not have a predetermined value as to how
 * effective it will be, rather it depends on the state of the game.
 */
public interface ILoreAdhoc
{
    /// <summary>
    /// Reset clears prior state so CalculateBestScore reflects only the current game state.
    /// </summary>
    void Reset();

    float CalculateBestScore();
}

public static class LoreAdhocExtensions
{
    /// <summary>
    /// Scores the card against the board as it stands; only a positive score makes playing it now
    /// worth anything. Scoring may pick the card's target, as CalculateBestScore does.
    /// </summary>
    public static bool IsPlayNowPossible(this ILoreAdhoc card)
    {
        return card.CalculateBestScore() > 0f;
    }
}

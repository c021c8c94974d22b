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

/**
 * An interface for a modal window in the game.  These types can have any code in them, specifically the
 * logic to automatically close the window when appropriate.  A helper class will handle instantiating
 * a new dialog window from a prefab.
 */
public interface IGameDialog
{
    /// <summary>
    /// HideDialog is the only member, so any dialog can be closed through this interface.
    /// </summary>
    void HideDialog();
}

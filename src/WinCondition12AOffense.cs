/*
 * Checks for game over on every opponent unit death, replacing the base class's kill counting and
 * target removal.
 */
using System.Xml.Linq;

public class WinCondition12AOffense : WinConditionAssassination
{
    public WinCondition12AOffense(XElement xmlElement)
        : base(xmlElement)
    {
    }

    protected override void OnOpponentUnitDied(UnitController target)
    {
        GameController.Instance.CheckGameOver();
    }
}

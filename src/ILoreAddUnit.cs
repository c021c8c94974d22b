/*
 * A unit-targeting lore effect that also yields the units it may add.
 */
using System.Collections.Generic;

public interface ILoreAddUnit : ILoreTarget<UnitController>
{
    IEnumerable<UnitController> GetValidUnitsToAdd();
}

/// <summary>
/// A unit-targeting lore effect that can check whether a given unit qualifies.
/// </summary>
public interface ILoreTargetSingleUnit : ILoreTarget<UnitController>
{
    bool IsUnitValidTarget(UnitController target);
}

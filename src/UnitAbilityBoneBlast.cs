using UnityEngine;

/// <summary>
/// Ability that adds a +2 <see cref="ModifierCombatRange"/> modifier to target unit, where this ability is added when present
/// if it possesses the <see cref="UAD.UnitAbilitiesFlagsData"/> data.  Note: This is a modified version of UnitAbilityStratigize
/// </summary>
public class UnitAbilityBoneBlast : UnitAbilityStationaryBase
{
  public override string IconSpriteName { get { return "icon_BoneBlast"; } }

  public override bool ShowRangeIndicatorsForHex(HexController hex)
  {
    // Range indicators appear only for the hex the unit is currently standing on.
    return base.ShowRangeIndicatorsForHex(hex) && _unit.CurrentHex == hex;
  }

  protected override void OnUnitMoved(UnitController movedUnit)
  {
    // NOTE: This is the only way to stop the ability from being used ;)
    CleanupModifiers();
  }

  private bool _isRangeOriginal;
  protected override void AddNewModifiers()
  {
    // The old ranged flag is saved here, so that CleanupModifiers can put it back afterwards.
    _isRangeOriginal = _unit.UnitData.IsRanged;
    _unit.UnitData.IsRanged = true;

    ModifierCombatRange mod = ModifierCombatRange.Create(_unit, 2, this);
    AddModifier(mod);
  }

  protected override void CleanupModifiers()
  {
    base.CleanupModifiers();
    // Putting the flag back relies on AddNewModifiers having run before, which is what stores
    // _isRangeOriginal.
    _unit.UnitData.IsRanged = _isRangeOriginal;
  }
}

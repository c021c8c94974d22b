using UnityEngine;

// Title Massive, no effect on it's own
public class UnitAbilityMassive : UnitAbilityBase
{
    public override string IconSpriteName { get { return "icon_Massive"; } }

    // Adds the modifier to ignore melee results (in new method). The rest is handled by superclass or elsewhere
    protected override void Initialize()
    {
        base.Initialize();
        // The melee-ignore behaviour belongs to ModifierMassive; this ability only attaches it.
        AddModifier(ModifierMassive.Create(_unit, this));
    }
}

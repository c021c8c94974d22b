using UnityEngine;

// Detect Aura icon, no effect on it's own
public class UnitAbilityDetectAura : UnitAbilityBase
{
    public override string IconSpriteName { get { return "icon_DetectAura"; } }


    // Add the mod that just blocks all LOS flags for the scouts stealth
    protected override void Initialize()
    {
        base.Initialize();
        // Both Units and BlockingTerrain flags are ignored, so neither kind of blocker hides a
        // target from this unit.
        AddModifier(ModifierIgnoreLineOfSight.Create(_unit,
                                                     LineOfSightFlags.Units|LineOfSightFlags.BlockingTerrain,
                                                     this));
    }
}

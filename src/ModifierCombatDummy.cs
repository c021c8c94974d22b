using UnityEngine;

//A no-op modifier that exists to give us places to hook and trigger events at different timings
public class ModifierCombatDummy : ModifierCombatBase {
  public ModifierCombatDummy() {
  }

  public static ModifierCombatDummy Create( IModifierTarget newTarget, ModifierTiming modTiming, ModifierCombatType combatSide, IModifierSource newSource ) 
  {
    ModifierCombatDummy newMod = newTarget.GetGameObject().AddComponent<ModifierCombatDummy>();
    newMod._timing              = modTiming;
    newMod.CombatSide           = combatSide;
    newMod.Initialize(newSource);

    return newMod;
  }
}

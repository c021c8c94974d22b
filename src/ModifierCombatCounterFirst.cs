/*
 * Attaches a combat modifier with no data of its own to the target's game object, recording only
 * the given side and an Invalid timing before initializing.
 */
using UnityEngine;

public class ModifierCombatCounterFirst : ModifierCombatBase
{
  public ModifierCombatCounterFirst() {
  }

  public static ModifierCombatCounterFirst Create( IModifierTarget newTarget,  ModifierCombatType combatSide,  IModifierSource newSource ) 
  {
    ModifierCombatCounterFirst newMod = newTarget.GetGameObject().AddComponent<ModifierCombatCounterFirst>();
    newMod._timing                = ModifierTiming.Invalid;
    newMod.CombatSide             = combatSide;
    newMod.Initialize(newSource);

    return newMod;
  }
}

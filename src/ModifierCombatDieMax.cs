/*
 * Attaches a pre-roll combat modifier to the target's game object carrying a die cap for the given
 * side; the cap is set only at creation and exposed read-only.
 */
using UnityEngine;

public class ModifierCombatDieMax : ModifierCombatBase 
{
  private int _maxDice;

  public ModifierCombatDieMax() {
  }

  public int MaxDice 
  {
    get 
    {
      return _maxDice;
    }
  }

  public static ModifierCombatDieMax Create( IModifierTarget newTarget, int maxDice, ModifierCombatType combatSide, IModifierSource newSource ) 
  {
    ModifierCombatDieMax newMod = newTarget.GetGameObject().AddComponent<ModifierCombatDieMax>();
    newMod._maxDice             = maxDice;
    newMod.CombatSide           = combatSide;
    newMod._timing              = ModifierTiming.PreRoll;
    newMod.Initialize(newSource);

    return newMod;
  }
}

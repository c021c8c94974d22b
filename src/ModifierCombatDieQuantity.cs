/*
 * Combat modifier that adds or removes dice for one side, stored as a raw delta on the target's
 * game object.
 */
using UnityEngine;

public class ModifierCombatDieQuantity : ModifierCombatBase
{
  [SerializeField]
  private int          _rawDiceDelta;

  public ModifierCombatDieQuantity()
  {
  }

  public virtual int RawDiceDelta
  {
    get
    {
      return _rawDiceDelta;
    }
    set
    {
      // Only a real change is stored, and the target's ModifierAdded is then called with this
      // modifier; assigning the same value makes no call.
      if( _rawDiceDelta != value )
      {
        _rawDiceDelta = value;
        _target.ModifierAdded( this );
      }
    }
  }

  public static ModifierCombatDieQuantity Create( IModifierTarget newTarget,  int diceDelta, ModifierCombatType combatSide, IModifierSource newSource ) 
  {
    ModifierCombatDieQuantity newMod = newTarget.GetGameObject().AddComponent<ModifierCombatDieQuantity>();
    newMod._rawDiceDelta          = diceDelta;
    newMod.CombatSide             = combatSide;
    newMod._timing                = ModifierTiming.Invalid;
    newMod.Initialize(newSource);

    return newMod;
  }

  public static ModifierCombatDieQuantity Create( IModifierTarget newTarget, ModifierTiming triggerTiming, int diceDelta, ModifierCombatType combatSide, IModifierSource newSource ) 
  {
    ModifierCombatDieQuantity newMod = Create( newTarget, diceDelta, combatSide, newSource );
    // The timed overload reuses the first, so Initialize has already run with an Invalid timing
    // before the trigger timing is set.
    newMod._timing = triggerTiming;
		
    return newMod;
  }
}

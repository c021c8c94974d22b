/*
 * Defender-side modifier, run at Damage timing, that soaks up incoming HP loss from a pool of
 * points. The pool drains as it absorbs; callers read HadEffect after each application and can
 * refill the pool with Reset.
 */
using UnityEngine;

public class ModifierCombatDamageBlock : ModifierCombatBase 
{
  [SerializeField]
  private int       _damageToIgnore;
  private bool      _hadEffect;

  private bool      _refreshEverySource   = true;

  public ModifierCombatDamageBlock()
  {
  }

  public int DamageToIgnore 
  {
    get 
    {
      return _damageToIgnore;
    }
    set
    {
      _damageToIgnore   = value;
    }
  }

  public bool HadEffect
  {
    get
    {
      return _hadEffect;
    }
    set
    {
      _hadEffect        = value;
    }
  }

  public bool RefreshEverySource
  {
    get
    {
      return _refreshEverySource;
    }
  }

  public static ModifierCombatDamageBlock Create( IModifierTarget newTarget, int newDamage, IModifierSource newSource ) 
  {
    ModifierCombatDamageBlock newMod = newTarget.GetGameObject().AddComponent<ModifierCombatDamageBlock>();
    newMod._damageToIgnore        = newDamage;
    newMod._timing                = ModifierTiming.Damage;
    newMod.CombatSide             = ModifierCombatType.WhenDefender;
    newMod.Initialize(newSource);

    return newMod;
  }

  public int ApplyDamageModification( int deltaHP )
  {
    // Cleared on every call, so HadEffect only reflects the latest application.
    _hadEffect          = false;

    if( deltaHP >= 0 || DamageToIgnore == 0 )
    {
      return deltaHP;
    }
    // Example: a deltaHP of -5 with 3 points left absorbs 3, leaves 0 in the pool and returns -2.
    // A deltaHP of -2 with 3 left returns 0 and leaves 1. Healing, a zero delta or an empty pool
    // passes through unchanged.
    int diffDamage      = Mathf.Min( Mathf.Abs( deltaHP ), _damageToIgnore );
    _damageToIgnore     -= diffDamage;
    
    _hadEffect          = true;
    DebugBehaviour.Log("Absorbing damage: Deltahp-"+deltaHP+"  absorbedDamage-"+diffDamage);
    return deltaHP + diffDamage;
  }

  public void Reset( int damageToIgnore )
  {
    _damageToIgnore       = damageToIgnore;
    _hadEffect            = false;
  }
}

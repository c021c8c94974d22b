/*
 * Base for combat modifiers. It keeps a bitmask of the sides, attacker and defender, on which a
 * modifier applies, and passes the impact check on to the modifier's source.
 */
using UnityEngine;

public abstract class ModifierCombatBase : ModifierBase
{
  [BitMask( typeof( ModifierCombatType ) )]
  public ModifierCombatType CombatSide    = ModifierCombatType.Invalid;

  protected ModifierCombatBase()
  {
  }

  protected override void Initialize( IModifierSource newSource )
  {
    // A side still unset when Initialize runs means the modifier applies both when attacking and
    // when defending.
    if( CombatSide == ModifierCombatType.Invalid )
    {
      CombatSide = ModifierCombatType.WhenDefender | ModifierCombatType.WhenAttacker;
    }
    base.Initialize( newSource );
  }

  public bool IsOffensive()
  {
    return (CombatSide & ModifierCombatType.WhenAttacker) != 0;
  }

  public bool IsDefensive()
  {
    return (CombatSide & ModifierCombatType.WhenDefender) != 0;
  }

  public delegate bool HasEffectDelegate( UnitController attackingUnit, UnitController defendingUnit );

  public virtual bool WillHaveImpactOnCombat( CombatResults curResults )
  {
    return _source.WillHaveCombatEffect( curResults );
  }
  
}

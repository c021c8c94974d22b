/*
 * Holds a die face that a combat adds, as a component attached to the target's game object. Its
 * perform step only plays the source's display effect, and the impact check is left to the base,
 * which asks the source.
 */
using System.Collections;

public class ModifierCombatAddDieSymbol : ModifierCombatBase
{
  private DieResult          _symbol;
  public  EffectType         EffectBG;
  public  EffectType         EffectReveal;

  public ModifierCombatAddDieSymbol()
  {
  }

  public DieResult AddedSymbol
  {
    get
    {
      return _symbol;
    }
  }

  public override bool WillHaveImpactOnCombat( CombatResults curResults )
  {
    return base.WillHaveImpactOnCombat( curResults );
  }

  public override IEnumerator CoroutinePerform( CombatResults combat )
  {
    yield return StartCoroutine( _source.CoroutineDisplayEffect( combat ) );
  }

  public static ModifierCombatAddDieSymbol Create( IModifierTarget newTarget, DieResult symbol, IModifierSource newSource )
  {
    ModifierCombatAddDieSymbol newMod = newTarget.GetGameObject().AddComponent<ModifierCombatAddDieSymbol>();
    newMod._timing = ModifierTiming.Invalid;
    newMod._symbol = symbol;
    newMod.Initialize( newSource );

    return newMod;
  }

  public static ModifierCombatAddDieSymbol Create( IModifierTarget newTarget, DieResult symbol, ModifierCombatType combatType, ModifierTiming modTiming, IModifierSource newSource )
  {
    // Timing and side are set after the base Create has already run Initialize. By then Initialize
    // has replaced an Invalid side with both sides, and this assignment overwrites that default.
    ModifierCombatAddDieSymbol newMod = Create( newTarget, symbol, newSource );
    newMod._timing = modTiming;
    newMod.CombatSide = combatType;
    return newMod;
  }
}

/*
 * Combat modifier that resolves the lore faces of a roll. It gathers them, places them after the
 * dice already used on screen, reveals them and plays the source's effect, then marks them spent
 * as Invalid and darkens them. Without an explicit side, Initialize applies it to both sides.
 */
using System.Collections;
using UnityEngine;

public class ModifierCombatLoreAbility : ModifierCombatBase
{
  public ModifierCombatLoreAbility() {
  }

  public override IEnumerator CoroutinePerform( CombatResults combat ) {

    GameUICombatResults combatUI = GameUIManager.Instance.CombatArea;
    var loreDice                 = combat.GetDiceWithFace( DieResult.Lore );
    int numUsed                  = combatUI.GetNumberUsedDiePips();

    combat.ReorderSymbolStartingAtIndex( DieResult.Lore, numUsed );
    combatUI.SetRolledDieModels( combat );

    combat.DieResultProcessing   = DieResult.Lore;    // Added to help skirmish skills trigger with symbol changes
    yield return StartCoroutine( combatUI.CoroutineAnimateRevealResults( loreDice ) );
    yield return StartCoroutine( _source.CoroutineDisplayEffect( combat ) );

    // Results are set to Invalid only after the source's effect has played, so the effect still
    // sees lore faces. The darken step then works from the same die list.
    foreach( CombatDie toChange in loreDice )
    {
      toChange.Result = DieResult.Invalid;
    }

    yield return StartCoroutine( combatUI.CoroutineAnimateDarkenResults( loreDice ) );
  }

  public static ModifierCombatLoreAbility Create( IModifierTarget newTarget, ModifierTiming newTiming, IModifierSource newSource ) 
  {
    ModifierCombatLoreAbility newMod = newTarget.GetGameObject().AddComponent<ModifierCombatLoreAbility>();
    newMod._timing                = newTiming;
    newMod.Initialize(newSource);

    return newMod;
  }

  public static ModifierCombatLoreAbility Create( IModifierTarget newTarget, ModifierTiming newTiming, ModifierCombatType combatSide, IModifierSource newSource ) 
  {
    ModifierCombatLoreAbility newMod = newTarget.GetGameObject().AddComponent<ModifierCombatLoreAbility>();
    newMod._timing                = newTiming;
    newMod.CombatSide                   = combatSide;
    newMod.Initialize(newSource);

    return newMod;
  }
}

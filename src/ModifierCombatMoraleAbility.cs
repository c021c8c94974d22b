/*
 * Combat modifier that resolves the morale faces of a roll. The morale dice are moved after those
 * already used and revealed, and the source's effect is played. They are then marked Invalid and
 * darkened.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class ModifierCombatMoraleAbility : ModifierCombatBase
{
  public ModifierCombatMoraleAbility() {
  }

  public override IEnumerator CoroutinePerform( CombatResults combat )
  {
    GameUICombatResults combatUI = GameUIManager.Instance.CombatArea;
    var moraleDice               = combat.GetDiceWithFace( DieResult.Morale );
    int numUsed                  = combatUI.GetNumberUsedDiePips();

    // numUsed is read before reordering, so the morale dice land right after the pips the UI
    // already counts as used. The die models are then rebuilt from the reordered results.
    combat.ReorderSymbolStartingAtIndex( DieResult.Morale, numUsed );
    combatUI.SetRolledDieModels( combat );
		
    yield return StartCoroutine( combatUI.CoroutineAnimateRevealResults( moraleDice ) );

    yield return StartCoroutine( _source.CoroutineDisplayEffect( combat ) );

    foreach( CombatDie toChange in moraleDice )
    {
      toChange.Result = DieResult.Invalid;
    }

    yield return StartCoroutine( combatUI.CoroutineAnimateDarkenResults( moraleDice ) );
  }

  public static ModifierCombatMoraleAbility Create( IModifierTarget newTarget, ModifierTiming newTiming, ModifierCombatType combatSide, IModifierSource newSource ) 
  {
    ModifierCombatMoraleAbility newMod = newTarget.GetGameObject().AddComponent<ModifierCombatMoraleAbility>();
    newMod._timing                = newTiming;
    newMod.CombatSide             = combatSide;
    newMod.Initialize(newSource);

    return newMod;
  }
}

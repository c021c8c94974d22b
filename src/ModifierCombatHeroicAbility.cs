/*
 * Attacker-side combat modifier that plays out the heroic faces of a roll. It moves them after the
 * dice already used, reveals them, plays the source's effect, then darkens them. When the source
 * reports no effect, the impact check instead turns every heroic die into a miss and redraws the
 * rolled dice.
 */
using System.Collections;
using UnityEngine;

public class ModifierCombatHeroicAbility : ModifierCombatBase 
{
  public ModifierCombatHeroicAbility() {
  }

  public static ModifierCombatHeroicAbility Create( IModifierTarget newTarget, ModifierTiming newTiming, IModifierSource newSource ) 
  {
    ModifierCombatHeroicAbility newMod = newTarget.GetGameObject().AddComponent<ModifierCombatHeroicAbility>();
    newMod.CombatSide             = ModifierCombatType.WhenAttacker;
    newMod._timing                = newTiming;
    newMod.Initialize(newSource);

    return newMod;
  }

  public override bool WillHaveImpactOnCombat( CombatResults curResults )
	{
		// The check changes the combat results: with no impact, heroic faces become misses, the
		// results are resorted and the die models refreshed before false is returned.
		bool willHaveImpact = base.WillHaveImpactOnCombat(curResults);

		if (!willHaveImpact)
		{
			var heroicDice = curResults.GetDiceWithFace(DieResult.Heroic);

			foreach (CombatDie heroicDie in heroicDice)
			{
				heroicDie.Result = DieResult.Miss;
			}

			curResults.Sort();
			GameUIManager.Instance.CombatArea.SetRolledDieModels(curResults);
		}

		return willHaveImpact;
	}

  public override IEnumerator CoroutinePerform( CombatResults combat )
  {
    GameUICombatResults combatUI = GameUIManager.Instance.CombatArea;
    var heroicDice               = combat.GetDiceWithFace( DieResult.Heroic );

    int numUsed = combatUI.GetNumberUsedDiePips();

    combat.ReorderSymbolStartingAtIndex( DieResult.Heroic, numUsed );
    combatUI.SetRolledDieModels( combat );

    yield return StartCoroutine( combatUI.CoroutineAnimateRevealResults( heroicDice ) );

    yield return StartCoroutine( _source.CoroutineDisplayEffect( combat ) );

    yield return StartCoroutine( combatUI.CoroutineAnimateDarkenResults( heroicDice ) );
  }
}

/*
 * Factory for a marker modifier that carries only the given combat side and PreRoll timing; any
 * effect comes from code that looks for it on the target.
 */
using UnityEngine;

public class ModifierCombatNoAttack : ModifierCombatBase
{
	public static new ModifierCombatNoAttack Create(IModifierTarget newTarget, ModifierCombatType combatSide, IModifierSource newSource)
	{
		ModifierCombatNoAttack newMod = newTarget.GetGameObject().AddComponent<ModifierCombatNoAttack>();
		newMod.CombatSide = combatSide;
		newMod._timing = ModifierTiming.PreRoll;

		newMod.Initialize(newSource);
		return newMod;
	}
}

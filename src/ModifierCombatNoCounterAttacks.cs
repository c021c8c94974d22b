/*
 * Factory for a marker modifier that carries only the given combat side and PreCounterAttack
 * timing; it adds no behaviour of its own to the base.
 */
using UnityEngine;

public class ModifierCombatNoCounterAttacks : ModifierCombatBase
{
	public static new ModifierCombatNoCounterAttacks Create(IModifierTarget newTarget, ModifierCombatType combatSide, IModifierSource newSource)
	{
		ModifierCombatNoCounterAttacks newMod = newTarget.GetGameObject().AddComponent<ModifierCombatNoCounterAttacks>();
		newMod._timing = ModifierTiming.PreCounterAttack;
		newMod.CombatSide = combatSide;
		newMod.Initialize(newSource);
		return newMod;
	}
}

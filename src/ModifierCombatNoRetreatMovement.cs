/*
 * Factory for a marker modifier fixed to the defender side at Retreat timing; unlike similar
 * factories it takes no side argument.
 */
using UnityEngine;

public class ModifierCombatNoRetreatMovement : ModifierCombatBase
{
	public static new ModifierCombatNoRetreatMovement Create(IModifierTarget newTarget, IModifierSource newSource)
	{
		ModifierCombatNoRetreatMovement newMod = newTarget.GetGameObject().AddComponent<ModifierCombatNoRetreatMovement>();
		newMod.CombatSide = ModifierCombatType.WhenDefender;
		newMod._timing = ModifierTiming.Retreat;

		newMod.Initialize(newSource);
		return newMod;
	}
}

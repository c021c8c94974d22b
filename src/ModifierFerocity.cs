/*
 * Factory for a marker modifier fixed to the defender side at Retreat timing; it adds no behaviour
 * of its own.
 */
using UnityEngine;

public class ModifierFerocity : ModifierCombatBase
{
	public static new ModifierFerocity Create(IModifierTarget newTarget, IModifierSource newSource)
	{
		ModifierFerocity newMod = newTarget.GetGameObject().AddComponent<ModifierFerocity>();
		newMod.CombatSide = ModifierCombatType.WhenDefender;
		newMod._timing = ModifierTiming.Retreat;

		newMod.Initialize(newSource);
		return newMod;
	}
}

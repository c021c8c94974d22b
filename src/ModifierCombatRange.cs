/*
 * Attacker-side modifier that carries a range change; its timing is Invalid and it has no step of
 * its own, so DeltaRange is only stored for code that reads it.
 */
using UnityEngine;

public class ModifierCombatRange : ModifierCombatBase
{
	[SerializeField]
	private int _deltaRange;

	public int DeltaRange
	{
		get { return _deltaRange; }
	}

	public static new ModifierCombatRange Create(IModifierTarget newTarget, int deltaRange, IModifierSource newSource)
	{
		ModifierCombatRange newMod = newTarget.GetGameObject().AddComponent<ModifierCombatRange>();
		newMod._deltaRange = deltaRange;
		newMod.CombatSide = ModifierCombatType.WhenAttacker;
		newMod._timing = ModifierTiming.Invalid;

		newMod.Initialize(newSource);
		return newMod;
	}
}

/*
 * Attacker-side modifier with Invalid timing that carries a die symbol and a percent change for
 * that symbol. Both values are fixed by Create, since the properties are read-only and the fields
 * are not serialized.
 */
using UnityEngine;


public class ModifierCombatResultPercent : ModifierCombatBase
{
	DieResult _symbol;
	public DieResult Symbol
	{
		get { return _symbol; }
	}

	float _deltaPercent;
	public float DeltaPercent
	{
		get { return _deltaPercent; }
	}

	public static new ModifierCombatResultPercent Create(IModifierTarget newTarget, DieResult symbol, float deltaPercent, IModifierSource newSource)
	{
		ModifierCombatResultPercent newMod = newTarget.GetGameObject().AddComponent<ModifierCombatResultPercent>();
		newMod._symbol = symbol;
		newMod._deltaPercent = deltaPercent;
		newMod._timing = ModifierTiming.Invalid;
		newMod.CombatSide = ModifierCombatType.WhenAttacker;

		newMod.Initialize(newSource);
		return newMod;
	}
}

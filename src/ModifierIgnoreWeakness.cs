/*
 * Blocker with no settings that suppresses any unblocked modifier whose source is a
 * UnitAbilityWeakens.
 */
using UnityEngine;

public class ModifierIgnoreWeakness : ModifierBlockerBase
{
	public static ModifierIgnoreWeakness Create(IModifierTarget newTarget, IModifierSource newSource)
	{
		ModifierIgnoreWeakness newMod = newTarget.GetGameObject().AddComponent<ModifierIgnoreWeakness>();
		newMod.Initialize(newSource);
		return newMod;
	}

	protected override bool PreventModifier(ModifierBase other)
	{
		if (other.Blocked)
		{
			return false;
		}
		return other.Source is UnitAbilityWeakens;
	}
}

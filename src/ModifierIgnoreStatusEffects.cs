/*
 * Blocker that suppresses modifiers produced by status effects of the chosen types. A modifier
 * qualifies when its source is a ModifierStatusBase whose StatusType shares a bit with the ignored
 * flags, so a mask of Poison and Bleeding blocks modifiers from either of those but not from
 * Stunned.
 */
using UnityEngine;

public class ModifierIgnoreStatusEffects : ModifierBlockerBase {


	[SerializeField]
	private ModifierStatusBase.StatusEffectTypes _ignoredTypes;

	public static ModifierIgnoreStatusEffects Create(IModifierTarget newTarget, ModifierStatusBase.StatusEffectTypes blockedEffectTypes, IModifierSource newSource) {

		ModifierIgnoreStatusEffects newMod = newTarget.GetGameObject().AddComponent<ModifierIgnoreStatusEffects>();
		newMod._ignoredTypes = blockedEffectTypes;
		newMod.Initialize(newSource);
		return newMod;
	}

	protected override bool PreventModifier(ModifierBase other) {
		if (other.Blocked) {
			return false;
		}

		ModifierStatusBase otherMod = other.Source as ModifierStatusBase;
		return otherMod != null && BlocksStatusEffect(otherMod.StatusType);
	}

	bool BlocksStatusEffect(ModifierStatusBase.StatusEffectTypes flag) {
		return (_ignoredTypes & flag) != 0;
	}
}

/*
 * Marker modifier placed on the object of the target passed as targetPlayer; Create attaches it
 * and registers it through the base Initialize.
 */
using UnityEngine;

public class ModifierPlayerCancelLorePower : ModifierBase {

	public static ModifierPlayerCancelLorePower Create(IModifierTarget targetPlayer, IModifierSource source) {

		ModifierPlayerCancelLorePower mod = targetPlayer.GetGameObject().AddComponent<ModifierPlayerCancelLorePower>();
		mod.Initialize(source);
		return mod;
	}
}

using UnityEngine;

/// <summary>
/// Unlike the others this skips Initialize, so the target is never told it was added and Shutdown
/// still reports its removal.
/// </summary>
public class ModifierAfterMovementPhase : ModifierBase {


	public static ModifierAfterMovementPhase Create( IModifierTarget target, IModifierSource source ) {

		ModifierAfterMovementPhase mod = target.GetGameObject().AddComponent< ModifierAfterMovementPhase >();
		mod._target = target;
		mod._source = source;
		return mod;
	}
}

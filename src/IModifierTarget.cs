using System;
using UnityEngine;

public interface IModifierTarget
{
    /// <summary>
    /// Handlers receive the target itself, so one handler can serve several targets.
    /// </summary>
    event Action<IModifierTarget> ModifiersChanged;

    void ModifierAdded(ModifierBase newMod);

    /**
     * When a modifier is removed, we pass in the modifier itself in case there any properties
     * that are particularly helpful to look at. This will also happen BEFORE the modifier
     * is actually removed from the controller.
     */
    void ModifierRemoved(ModifierBase modRemoved);

    GameObject GetGameObject();
}

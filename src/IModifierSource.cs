using System.Collections;
using UnityEngine;

/**
 * An interface for any object that wants to behave as the source of modifiers.
 */
public interface IModifierSource
{
    /// <summary>
    /// A sprite name rather than a sprite, so implementers return only a string.
    /// </summary>
    string IconSpriteName { get; }

    /// <summary>
    /// The target-independent title; IModifierSourceAltDescription adds a per-target version.
    /// </summary>
    string ModifierTitle { get; }

    /// <summary>
    /// The target-independent description; IModifierSourceAltDescription adds a per-target version.
    /// </summary>
    string ModifierDescription { get; }

    /**
     * Returns true if the given modifier should automatically be destroyed after it's effect
     * is displayed to the player.
     */
    bool DestroyModifierAfterDisplay(ModifierBase mod);

    /**
     * Called when the given modifier object is destroyed, this is the opportunity to do some
     * cleanup.
     */
    void ModifierDestroyed(ModifierBase destroyedMod);

    /**
     * Returns a Unity Coroutine that will be run by the parent game scene, and acts as a way
     * to display which effects are taking place during combat.  Typically this will be some type
     * of animation.
     */
    IEnumerator CoroutineDisplayEffect(CombatResults results);

    // This is NOT stateless, much like all modifier CreateModifier, so only call this once per update.
    bool WillHaveCombatEffect(CombatResults combat);
}

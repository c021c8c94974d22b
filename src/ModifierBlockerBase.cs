/*
 * Base for modifiers that suppress other modifiers on the same target. Initialize releases any
 * earlier blocks, scans the target's modifiers and subscribes to ModifiersChanged so every change
 * triggers a rescan. A modifier is blocked when the subclass's PreventModifier accepts it; the
 * blocker records it, sets Blocked and listens for its destruction so the set drops it. Shutdown
 * unsubscribes and unblocks everything still held.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class ModifierBlockerBase : ModifierBase
{
	protected HashSet<ModifierBase> _blockedMods = new HashSet<ModifierBase>();

	protected override void Initialize(IModifierSource newSource)
	{
		base.Initialize(newSource);

		ClearBlockedModifiers();
		CheckForCancelledModifiers(_target);
		RegisterModifierTargetEvents();
	}

	protected override void Shutdown()
	{
		base.Shutdown();

		DeregisterModifierTargetEvents();
		ClearBlockedModifiers();
	}

	private void RegisterModifierTargetEvents()
	{
		// Removing first keeps the handler from being subscribed twice.
		DeregisterModifierTargetEvents();
		if (_target != null)
		{
			_target.ModifiersChanged += CheckForCancelledModifiers;
		}
	}

	private void DeregisterModifierTargetEvents()
	{
		if (_target != null)
		{
			_target.ModifiersChanged -= CheckForCancelledModifiers;
		}
	}

	private void ClearBlockedModifiers()
	{
		foreach (ModifierBase mod in _blockedMods)
		{
			// unblock and deregister
			mod.Blocked = false;
			mod.WillBeDestroyed -= OnModWillBeDestroyed;
		}
		_blockedMods.Clear();
	}

	private void CheckForCancelledModifiers(IModifierTarget target)
	{
		HashSet<ModifierBase> allMods = target.GetModifiers<ModifierBase>();
		foreach (ModifierBase mod in allMods)
		{
			// Each scan blocks at most one modifier, the first match found.
			if (PreventModifier(mod))
			{
				_blockedMods.Add(mod);
				mod.WillBeDestroyed += OnModWillBeDestroyed;
				mod.Blocked = true;

				// we blocked the modifier, on out
				break;
			}
		}
	}

	private void OnModWillBeDestroyed(ModifierBase destroyedMod)
	{
		_blockedMods.RemoveWhere(obj => obj == destroyedMod);
		destroyedMod.WillBeDestroyed -= OnModWillBeDestroyed;
	}

	protected abstract bool PreventModifier(ModifierBase modToCheck);
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lookups read components on the target's own GameObject.
/// </summary>
public static class ModifierTargetExtensions
{
	// Cannot be used on player -> MB types do not match
	//	this way is a buttload faster
	//	gets the direct modifiers that are on the same MonoBehaviour as the IModifierTarget.
	public static T[] GetModifiersFast<T>(this IModifierTarget target, bool includeBlocked = false ) where T : ModifierBase {
		MonoBehaviour monoBehaviour = FENVIBEXTools.GetMonobehaviourFromInterface<MonoBehaviour>( target );

		if( monoBehaviour == null ) {
			DebugBehaviour.LogWarning( "GetModifiers Unable to get MonoBehavior from Target: " + target.GetGameObject().name );
			return null;
		}

		// Blocked entries are nulled in place rather than removed, so callers must skip nulls.
		T[] allMods = monoBehaviour.GetComponents<T>();
		for( int i = 0; i < allMods.Length; i++ ) {
			if( allMods[ i ].Blocked && includeBlocked == false ) {
				allMods[ i ] = null;
			}
		}
		return allMods;
	}

	// Cannot be used on player -> MB types do not match
	public static T[] GetModifiersWithSource<T>(this IModifierTarget target, IModifierSource sourceToFind, bool includeBlocked = false) where T : ModifierBase
	{
		// may return nulls...
		T[] allMods = GetModifiersFast<T>(target, includeBlocked);

		if (allMods == null) {
			return null;
		}

		for (int i = 0; i < allMods.Length; i++)
		{
			// Entries already null from blocking stay null.
			if (allMods[i] != null && allMods[i].Source != sourceToFind)
			{
				allMods[i] = null;
			}
		}

		return allMods;
	}

	/// <summary>
	/// Gets the modifiers.
	/// </summary>
	/// <param name="includeBlocked">Include modifiers that are 'blocked'.</param>
	public static HashSet<T> GetModifiers<T>( this IModifierTarget target, bool includeBlocked = false ) where T : ModifierBase {
		// Returns an empty set rather than null when no MonoBehaviour is found.
		MonoBehaviour monoBehaviour = FENVIBEXTools.GetMonobehaviourFromInterface<MonoBehaviour>( target );
		HashSet<T> modifiers = new HashSet<T>();

		if( monoBehaviour == null ) {
			DebugBehaviour.LogWarning( "GetModifiers Unable to get MonoBehavior from Target: " + target.GetGameObject().name );
			return modifiers;
		}

		T[] allMods = monoBehaviour.GetComponents<T>();
		foreach( T curMod in allMods ) {
			if( curMod.Blocked == false || includeBlocked ) {
				modifiers.Add( curMod );
			}
		}
		return modifiers;
	}

	/// <summary>
	/// Determines if the target has modfiers by type.
	/// </summary>
	/// <param name="includeBlocked">Include modifiers that are 'blocked'.</param>
	public static bool HasModifier<T>( this IModifierTarget target, bool includeBlocked = false ) where T : ModifierBase {
		// Unlike the other lookups this has no null check for the MonoBehaviour.
		MonoBehaviour monoBehaviour = FENVIBEXTools.GetMonobehaviourFromInterface<MonoBehaviour>( target );
		T[] allMods = monoBehaviour.GetComponents<T>();

		foreach( T curMod in allMods ) {
			if( curMod.Blocked == false || includeBlocked ) {
				return true;
			}
		}

		return false;
	}
}

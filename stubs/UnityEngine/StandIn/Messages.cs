// Stand-in for the Unity engine (UnityEngine): calls a script's messages (Awake, Update, OnDestroy, ...) by
// name, private ones too, as the engine does; an exception is logged and the caller goes on.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
	internal static class Messages
	{
		const BindingFlags kFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static readonly Dictionary<(Type, string, int), MethodInfo> s_cache = new Dictionary<(Type, string, int), MethodInfo>();

		/// <summary>The script's own method of that name and parameter count (most derived first), or null.</summary>
		internal static MethodInfo Find(Type type, string name, int parameterCount)
		{
			(Type, string, int) key = (type, name, parameterCount);
			MethodInfo found;
			if (s_cache.TryGetValue(key, out found))
			{
				return found;
			}
			if (typeof(MonoBehaviour).IsAssignableFrom(type))
			{
				for (Type t = type; t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(kFlags))
					{
						if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == parameterCount)
						{
							found = m;
							break;
						}
					}
				}
			}
			s_cache[key] = found;
			return found;
		}

		/// <summary>Calls a message with no arguments; true if the script has it.</summary>
		internal static bool Call(Component target, string name)
		{
			MethodInfo m = Find(target.GetType(), name, 0);
			if (m == null)
			{
				return false;
			}
			Invoke(target, m, null);
			return true;
		}

		static void Invoke(Component target, MethodInfo m, object[] args)
		{
			try
			{
				m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}
}

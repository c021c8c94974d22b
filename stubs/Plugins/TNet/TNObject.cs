// Stand-in for the TNet networking plug-in's TNObject: a networked object with a unique id whose
// [RFC] methods (on any of its GameObject's MonoBehaviours) can be called with Send, here and, through
// this process's connection (TNManager.client), on the other players of the channel.

using System.Collections.Generic;
using System.Reflection;
using TNet;
using UnityEngine;

public class TNObject : MonoBehaviour
{
	private static Dictionary<uint, TNObject> s_objects = new Dictionary<uint, TNObject>();
	private static uint s_lastID;

	/// <summary>
	/// Unique id of the object in this process; given on Awake when not set (or taken by another object).
	/// </summary>

	public uint uid;

	private System.Collections.Generic.List<CachedFunc> _rfcs;

	private void Awake ()
	{
		Register();
	}

	private void OnDestroy ()
	{
		TNObject registered;
		if (s_objects.TryGetValue(uid, out registered) && registered == this) s_objects.Remove(uid);
	}

	private void Register ()
	{
		TNObject registered;

		if (uid == 0 || (s_objects.TryGetValue(uid, out registered) && registered != this && registered != null))
		{
			do { uid = ++s_lastID; } while (s_objects.ContainsKey(uid));
		}
		s_objects[uid] = this;
	}

	/// <summary>
	/// Take the id the server gave an object made over the network (TNManager.CreateEx).
	/// </summary>

	internal void SetNetworkID (uint id)
	{
		OnDestroy();
		uid = id;
		s_objects[uid] = this;
	}

	/// <summary>
	/// The live object with the given id, or null.
	/// </summary>

	internal static TNObject Find (uint id)
	{
		TNObject obj;
		return s_objects.TryGetValue(id, out obj) && obj != null ? obj : null;
	}

	/// <summary>
	/// Call the RFC of the given name on the players the target names.
	/// </summary>

	public void Send (string rfcName, Target target, params object[] objs)
	{
		Send(0, rfcName, target, objs);
	}

	/// <summary>
	/// Call the RFC with the given id on the players the target names.
	/// </summary>

	public void Send (byte rfcID, Target target, params object[] objs)
	{
		Send(rfcID, null, target, objs);
	}

	/// <summary>
	/// Targets that include the sender (All, AllSaved, Broadcast, and Host when this process hosts or is alone)
	/// run the call here at once; the server passes it on to the others when connected.
	/// </summary>

	private void Send (byte rfcID, string rfcName, Target target, object[] objs)
	{
		Register();
		GameClient client = TNManager.client;

		if (target == Target.All || target == Target.AllSaved || target == Target.Broadcast || (target == Target.Host && client.isHosting))
		{
			Execute(rfcID, rfcName, objs);
		}
		client.SendRFC(target, uid, rfcID, rfcName, objs);
	}

	/// <summary>
	/// Run the RFC of the given id (when not 0) or name on this object's MonoBehaviours.
	/// </summary>

	internal void Execute (byte rfcID, string rfcName, object[] args)
	{
		if (_rfcs == null) CacheRFCs();

		bool found = false;

		foreach (CachedFunc rfc in _rfcs.ToArray())
		{
			if (rfcID != 0 ? rfc.id != rfcID : rfc.func.Name != rfcName) continue;
			found = true;

			try
			{
				rfc.func.Invoke(rfc.obj, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException);
			}
		}

		if (!found) Debug.LogWarning("TNet: " + name + " has no RFC " + (rfcName ?? rfcID.ToString()));
	}

	private void CacheRFCs ()
	{
		_rfcs = new System.Collections.Generic.List<CachedFunc>();

		foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
		{
			for (System.Type type = behaviour.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
			{
				foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					RFC attribute = (RFC)System.Attribute.GetCustomAttribute(method, typeof(RFC));
					if (attribute == null) continue;

					CachedFunc rfc = new CachedFunc();
					rfc.id = attribute.id;
					rfc.obj = behaviour;
					rfc.func = method;
					rfc.parameters = method.GetParameters();
					_rfcs.Add(rfc);
				}
			}
		}
	}
}

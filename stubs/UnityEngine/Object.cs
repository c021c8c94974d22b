// Stand-in for the Unity engine (UnityEngine): the base of every engine object. A destroyed object compares
// equal to null, as in the engine; Instantiate clones, Destroy takes effect at the end of the frame.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
	/// <summary>
	/// Base of every engine object: each gets a new instance id, used as its hash code. A destroyed
	/// object, like a null one, compares equal to null and converts to false. Destroy and
	/// DestroyImmediate return at once for such objects.
	/// </summary>
	public class Object
	{
		static int s_lastInstanceId;

		[NonSerialized] internal int _instanceId = ++s_lastInstanceId;
		[NonSerialized] internal bool _destroyed;
		[NonSerialized] string _name = string.Empty;

		/// <summary>A component shares the name of its game object.</summary>
		public string name
		{
			get
			{
				Component c = this as Component;
				if (c != null)
				{
					return c.gameObject != null ? c.gameObject.name : string.Empty;
				}
				return _name;
			}
			set
			{
				Component c = this as Component;
				if (c != null)
				{
					c.gameObject.name = value;
					return;
				}
				_name = value ?? string.Empty;
			}
		}

		internal static bool IsNull(Object o)
		{
			return (object)o == null || o._destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a);
			bool bNull = IsNull(b);
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object exists)
		{
			return !IsNull(exists);
		}

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object))
			{
				return false;
			}
			return this == (Object)other;
		}

		public override int GetHashCode()
		{
			return _instanceId;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		/// <summary>A shallow copy with a new identity, for assets that are not game objects.</summary>
		internal virtual Object CloneAsset()
		{
			Object copy = (Object)MemberwiseClone();
			copy._instanceId = ++s_lastInstanceId;
			copy._destroyed = false;
			return copy;
		}

		public static Object Instantiate(Object original)
		{
			return Cloner.Instantiate(original, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Instantiate(original, true, position, rotation);
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj))
			{
				return;
			}
			Engine.QueueDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj))
			{
				return;
			}
			Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component)
			{
				go = ((Component)target).gameObject;
			}
			if (go != null)
			{
				go.transform.root.gameObject._dontDestroyOnLoad = true;
			}
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			Object[] found = Engine.FindObjects(typeof(T), true);
			return found.Length > 0 ? (T)found[0] : null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			Object[] found = Engine.FindObjects(typeof(T), false);
			T[] result = new T[found.Length];
			Array.Copy(found, result, found.Length);
			return result;
		}
	}
}

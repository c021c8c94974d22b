// Stand-in for the Unity engine (UnityEngine): the game object, holder of components, with its active state,
// tag, and the component and scene look-ups.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> _components = new List<Component>();
		[NonSerialized] internal Transform _transform;
		[NonSerialized] internal bool _activeSelf = true;
		/// <summary>A loaded asset (prefab): not in the scene, gets no callbacks.</summary>
		[NonSerialized] internal bool _isAsset;
		[NonSerialized] internal bool _inScene;
		/// <summary>Whether activation callbacks have been delivered (the object is live in the scene).</summary>
		[NonSerialized] internal bool _live;
		[NonSerialized] internal bool _dontDestroyOnLoad;
		[NonSerialized] string _tag = "Untagged";

		/// <summary>Marks the object as not moving, for the renderer's batching.</summary>
		public bool isStatic;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
			Engine.Register(this);
			Engine.RefreshActive(this);
		}

		/// <summary>An object that is not yet registered with the scene (used while cloning).</summary>
		internal GameObject(string name, bool unregistered)
		{
			this.name = name;
			_transform = new Transform();
			_transform._gameObject = this;
			_components.Add(_transform);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }

		public string tag
		{
			get { return _tag; }
			// Any string is taken here; Unity throws when the tag is not defined in the project's
			// tag list, and so do its tag searches below.
			set { _tag = value; }
		}

		public bool activeSelf { get { return _activeSelf; } }

		public bool activeInHierarchy { get { return !_isAsset && IsActiveChain(); } }

		/// <summary>This object and all its parents are active (for assets too).</summary>
		internal bool IsActiveChain()
		{
			for (Transform t = _transform; t != null; t = t._parent)
			{
				if (!t._gameObject._activeSelf)
				{
					return false;
				}
			}
			return true;
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value)
			{
				return;
			}
			_activeSelf = value;
			Engine.RefreshActive(this);
		}

		#region Components

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		public T AddComponent<T>() where T : Component
		{
			return (T)Engine.AddComponent(this, typeof(T));
		}

		public Component AddComponent(string className)
		{
			Type t = Engine.FindComponentType(className);
			if (t == null)
			{
				Debug.LogError("AddComponent: no component class named '" + className + "'.");
				return null;
			}
			return Engine.AddComponent(this, t);
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in _components)
			{
				if (!c._destroyed && type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>() where T : Component
		{
			return Convert<T>(GetComponents(typeof(T)));
		}

		/// <summary>
		/// Internal in this stub, while Unity's GameObject offers GetComponents(Type) publicly; the
		/// same holds for the Type overloads of the child look-ups and for GetComponentInParent.
		/// </summary>
		internal Component[] GetComponents(Type type)
		{
			List<Component> found = new List<Component>();
			Collect(type, found);
			return found.ToArray();
		}

		void Collect(Type type, List<Component> found)
		{
			foreach (Component c in _components)
			{
				if (!c._destroyed && type.IsInstanceOfType(c))
				{
					found.Add(c);
				}
			}
		}

		void CollectInChildren(Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !_activeSelf)
			{
				return;
			}
			Collect(type, found);
			foreach (Transform child in _transform._children.ToArray())
			{
				child._gameObject.CollectInChildren(type, includeInactive, found);
			}
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return (T)GetComponentInChildren(typeof(T));
		}

		internal Component GetComponentInChildren(Type type)
		{
			if (!IsActiveChain())
			{
				return null;
			}
			Component[] found = GetComponentsInChildren(type, false);
			return found.Length > 0 ? found[0] : null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			return Convert<T>(GetComponentsInChildren(typeof(T), includeInactive));
		}

		internal Component[] GetComponentsInChildren(Type type)
		{
			return GetComponentsInChildren(type, false);
		}

		internal Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			if (includeInactive || IsActiveChain())
			{
				CollectInChildren(type, includeInactive, found);
			}
			return found.ToArray();
		}

		internal T GetComponentInParent<T>() where T : Component
		{
			return (T)GetComponentInParent(typeof(T));
		}

		internal Component GetComponentInParent(Type type)
		{
			for (Transform t = _transform; t != null; t = t._parent)
			{
				GameObject go = t._gameObject;
				if (go.IsActiveChain())
				{
					Component c = go.GetComponent(type);
					if (c != null)
					{
						return c;
					}
				}
			}
			return null;
		}

		static T[] Convert<T>(Component[] found) where T : Component
		{
			T[] result = new T[found.Length];
			Array.Copy(found, result, found.Length);
			return result;
		}

		#endregion

		#region Scene look-ups

		/// <summary>An active object by name.</summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in Engine.SceneObjects())
			{
				// Names are compared whole; Unity also reads a name holding '/' as a path down the
				// hierarchy, which this stub does not.
				if (go.name == name && go.activeInHierarchy)
				{
					return go;
				}
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] found = FindGameObjectsWithTag(tag);
			return found.Length > 0 ? found[0] : null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (go._tag == tag && go.activeInHierarchy)
				{
					found.Add(go);
				}
			}
			return found.ToArray();
		}

		#endregion
	}
}

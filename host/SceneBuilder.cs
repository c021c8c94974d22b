// The engine player's scene loading: builds a scene's (or a prefab's) objects with the game's components and
// sets each serialized reference the editor would have set, before any Awake runs.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;

/// <summary>
/// Builds one scene or one prefab. Its objects are made inactive (a scene is fully deserialized before any
/// Awake); then every serialized field of the game's components that the code itself never sets is filled
/// as the editor would have: a component field gets the scene's object of that type, or a new child object
/// carrying it; a GameObject field gets a new child (or the prefab EditorData names); arrays and lists start
/// empty (or with the entries EditorData counts); an asset field gets a blank asset. Finish then activates
/// the roots in the order added, which runs their Awake and OnEnable.
/// </summary>
public sealed class SceneBuilder
{
	const BindingFlags kFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
	const int kMaxDepth = 12;

	static readonly Assembly s_game = typeof(MainMenuController).Assembly;
	static readonly MethodInfo s_load = Array.Find(typeof(Resources).GetMethods(), m => m.Name == "Load" && m.IsGenericMethodDefinition);
	static readonly MethodInfo s_addComponent = typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes);

	readonly bool _asset;
	readonly List<GameObject> _roots = new List<GameObject>();
	/// <summary>Objects the scene lists itself (the roots' components): a field of their type gets them.</summary>
	readonly List<Component> _sceneLevel = new List<Component>();
	readonly Queue<Component> _toWire = new Queue<Component>();
	readonly HashSet<Component> _queued = new HashSet<Component>(ReferenceEqualityComparer.Instance);

	/// <param name="asset">A prefab: its references stay inside it, and nothing is activated.</param>
	public SceneBuilder(bool asset)
	{
		_asset = asset;
	}

	/// <summary>A root object carrying the components, in order.</summary>
	public GameObject Add(string name, string tag, params Type[] components)
	{
		GameObject go = new GameObject(name);
		if (!_asset)
		{
			go.SetActive(false);
		}
		if (tag != null)
		{
			go.tag = tag;
		}
		_roots.Add(go);
		foreach (Type t in components)
		{
			Component c = AddComponent(go, t);
			if (c != null)
			{
				_sceneLevel.Add(c);
			}
		}
		return go;
	}

	/// <summary>A child object carrying the components, for a reference the host sets itself.</summary>
	public GameObject AddChild(GameObject parent, string name, params Type[] components)
	{
		GameObject go = Child(parent, name, null, null);
		foreach (Type t in components)
		{
			AddComponent(go, t);
		}
		return go;
	}

	/// <summary>Sets every serialized reference, then (for a scene) activates the roots in order.</summary>
	public GameObject[] Finish()
	{
		while (_toWire.Count > 0)
		{
			Wire(_toWire.Dequeue());
		}
		foreach (Component c in _queued)
		{
			if (EditorData.StartsHidden(c.GetType()) && Root(c.gameObject) != c.transform)
			{
				c.gameObject.SetActive(false);
			}
		}
		if (!_asset)
		{
			foreach (GameObject go in _roots)
			{
				go.SetActive(true);
			}
		}
		return _roots.ToArray();
	}

	Component AddComponent(GameObject go, Type type)
	{
		Component c = go.GetComponent(type);
		if (c == null || c.GetType() != type)
		{
			c = (Component)s_addComponent.MakeGenericMethod(type).Invoke(go, null);
			foreach (Type extra in EditorData.Beside(type.Name))
			{
				AddComponent(go, extra);
			}
			EditorData.Set(type.Name, c, c);
			Renderer renderer = c as Renderer;
			if (renderer != null)
			{
				// Art is missing: every renderer the editor made has a material; here a blank one.
				renderer.sharedMaterial = new Material((Shader)null);
			}
		}
		foreach (Component each in go.GetComponents<Component>())
		{
			if (each.GetType().Assembly == s_game && _queued.Add(each))
			{
				_toWire.Enqueue(each);
			}
		}
		return c;
	}

	void Wire(Component c)
	{
		for (Type t = c.GetType(); t != null && t.Assembly == s_game; t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(kFields))
			{
				if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)
					|| (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) || s_codeSets.Contains(f.MetadataToken))
				{
					continue;
				}
				object value = f.GetValue(c);
				Type ft = f.FieldType;
				if (value != null)
				{
					continue;
				}
				if (ft.IsArray && IsReference(ft.GetElementType()))
				{
					f.SetValue(c, NewArray(c, f));
				}
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
				{
					f.SetValue(c, Activator.CreateInstance(ft));
				}
				else if (ft == typeof(GameObject))
				{
					f.SetValue(c, NewObject(c, f));
				}
				else if (typeof(Component).IsAssignableFrom(ft))
				{
					Component found = Find(c, f);
					f.SetValue(c, found);
					if (found != null)
					{
						EditorData.Set(f.DeclaringType.Name + "." + f.Name, c, found);
					}
				}
				else if (IsSerializableClass(ft))
				{
					// The engine never leaves a serialized field of a serializable class empty.
					f.SetValue(c, Activator.CreateInstance(ft, true));
				}
				else if (IsReference(ft))
				{
					// An asset (material, texture, sound): the art is missing, so a blank one of its kind.
					f.SetValue(c, s_load.MakeGenericMethod(ft).Invoke(null, new object[] { f.DeclaringType.Name + "." + f.Name }));
				}
			}
		}
	}

	/// <summary>The fields (metadata tokens) that the game's code stores into outside constructors: its own
	/// state, set at run time, which the editor leaves empty.</summary>
	static readonly HashSet<int> s_codeSets = FieldsTheCodeSets();

	static HashSet<int> FieldsTheCodeSets()
	{
		Dictionary<short, OpCode> opcodes = new Dictionary<short, OpCode>();
		foreach (FieldInfo f in typeof(OpCodes).GetFields(BindingFlags.Public | BindingFlags.Static))
		{
			OpCode op = (OpCode)f.GetValue(null);
			opcodes[op.Value] = op;
		}
		HashSet<int> set = new HashSet<int>();
		foreach (Type t in s_game.GetTypes())
		{
			foreach (MethodInfo m in t.GetMethods(kFields | BindingFlags.Static))
			{
				MethodBody body = m.GetMethodBody();
				byte[] il = body != null ? body.GetILAsByteArray() : null;
				for (int i = 0; il != null && i < il.Length;)
				{
					short value = il[i] == 0xFE ? (short)(0xFE00 | il[i + 1]) : il[i];
					i += il[i] == 0xFE ? 2 : 1;
					OpCode op = opcodes[value];
					if (op == OpCodes.Stfld)
					{
						FieldInfo stored = m.Module.ResolveField(BitConverter.ToInt32(il, i), t.IsGenericType ? t.GetGenericArguments() : null,
							m.IsGenericMethod ? m.GetGenericArguments() : null);
						// A token names a field only within its own assembly (the engine's fields have their own).
						if (stored.Module.Assembly == s_game)
						{
							set.Add(stored.MetadataToken);
						}
					}
					i += OperandSize(op.OperandType, il, i);
				}
			}
		}
		return set;
	}

	static int OperandSize(OperandType type, byte[] il, int at)
	{
		switch (type)
		{
			case OperandType.InlineNone: return 0;
			case OperandType.ShortInlineBrTarget:
			case OperandType.ShortInlineI:
			case OperandType.ShortInlineVar: return 1;
			case OperandType.InlineVar: return 2;
			case OperandType.InlineI8:
			case OperandType.InlineR: return 8;
			case OperandType.InlineSwitch: return 4 + 4 * BitConverter.ToInt32(il, at);
			default: return 4;
		}
	}

	static bool IsSerializableClass(Type t)
	{
		return t.IsClass && !t.IsAbstract && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly == s_game
			&& t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
	}

	static bool IsReference(Type t)
	{
		return typeof(UnityEngine.Object).IsAssignableFrom(t);
	}

	/// <summary>An array of references: empty, or the entries the code needs (each a new child carrying its
	/// element's component).</summary>
	Array NewArray(Component owner, FieldInfo f)
	{
		Type element = f.FieldType.GetElementType();
		Array array = Array.CreateInstance(element, EditorData.Count(f.DeclaringType.Name + "." + f.Name));
		for (int i = 0; i < array.Length; i++)
		{
			GameObject child = Child(owner.gameObject, f.Name + i, null, element);
			array.SetValue(child.GetComponent(element), i);
		}
		return array;
	}

	/// <summary>What a GameObject field holds: the prefab the host knows for it, or a new child object.</summary>
	GameObject NewObject(Component owner, FieldInfo f)
	{
		string key = f.DeclaringType.Name + "." + f.Name;
		if (EditorData.Knows(key))
		{
			return Resources.Load<GameObject>(key);
		}
		return Depth(owner.gameObject) < kMaxDepth ? Child(owner.gameObject, f.Name, key, null) : null;
	}

	/// <summary>The component a field of a component type refers to.</summary>
	Component Find(Component owner, FieldInfo f)
	{
		Type type = f.FieldType;
		if (type == typeof(Transform))
		{
			return Depth(owner.gameObject) < kMaxDepth ? Child(owner.gameObject, f.Name, null, null).transform : null;
		}
		if (type.Assembly == s_game)
		{
			Component found = InParents(owner.gameObject, type) ?? InScene(type, owner.gameObject);
			if (found != null)
			{
				return found;
			}
		}
		if (type.IsAbstract || Depth(owner.gameObject) >= kMaxDepth)
		{
			return null;
		}
		GameObject child = Child(owner.gameObject, f.Name, f.DeclaringType.Name + "." + f.Name, type);
		Component made = child.GetComponent(type);
		if (made != null && IsSingleton(type))
		{
			_sceneLevel.Add(made);
		}
		return made;
	}

	/// <summary>A new child object carrying the field's component and those the code finds beside it.</summary>
	GameObject Child(GameObject parent, string name, string key, Type type)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		if (type != null)
		{
			AddComponent(go, type);
		}
		if (key != null)
		{
			foreach (Type extra in EditorData.Beside(key))
			{
				AddComponent(go, extra);
			}
		}
		return go;
	}

	static Component InParents(GameObject go, Type type)
	{
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			foreach (Component c in t.gameObject.GetComponents<Component>())
			{
				if (c.GetType() == type)
				{
					return c;
				}
			}
		}
		return null;
	}

	/// <summary>The scene's object of that type (the exact type before a subclass): one the scene lists, one
	/// kept from an earlier scene, or a singleton made for another field.</summary>
	Component InScene(Type type, GameObject near)
	{
		List<Component> candidates = new List<Component>();
		if (!_asset)
		{
			candidates.AddRange(UnityEngine.Object.FindObjectsOfType<Component>());
		}
		foreach (Component c in _sceneLevel)
		{
			if (!_asset || Root(c.gameObject) == Root(near))
			{
				candidates.Add(c);
			}
		}
		Component sub = null;
		foreach (Component c in candidates)
		{
			if (c == null)
			{
				continue;
			}
			if (c.GetType() == type)
			{
				return c;
			}
			if (sub == null && type.IsInstanceOfType(c))
			{
				sub = c;
			}
		}
		return sub;
	}

	/// <summary>A class that keeps its one instance in a static field of its own type.</summary>
	static bool IsSingleton(Type type)
	{
		foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
		{
			if (f.FieldType.Assembly == s_game && f.FieldType.IsAssignableFrom(type))
			{
				return true;
			}
		}
		return false;
	}

	static Transform Root(GameObject go)
	{
		Transform t = go.transform;
		while (t.parent != null)
		{
			t = t.parent;
		}
		return t;
	}

	static int Depth(GameObject go)
	{
		int depth = 0;
		for (Transform t = go.transform.parent; t != null; t = t.parent)
		{
			depth++;
		}
		return depth;
	}
}

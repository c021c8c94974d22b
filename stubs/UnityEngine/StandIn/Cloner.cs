// Stand-in for the Unity engine (UnityEngine): Object.Instantiate. A game object is cloned with its children and
// components; the fields the engine would serialize are copied (engine components: all their state; scripts:
// public or [SerializeField] fields of serializable types), and references to objects inside the cloned
// hierarchy point at the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
	internal static class Cloner
	{
		const BindingFlags kFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		const int kMaxDepth = 10;

		internal static Object Instantiate(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if (Object.IsNull(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject source = original as GameObject;
			if ((object)source == null && original is Component)
			{
				source = ((Component)original)._gameObject;
			}
			if ((object)source == null)
			{
				Object copy = original.CloneAsset();
				copy.name = original.name + "(Clone)";
				return copy;
			}

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<Component> sources = new List<Component>();
			GameObject root = CloneTree(source, map, sources);
			foreach (Component c in sources)
			{
				CopyFields(c, map[c], c.GetType(), map, 0);
			}
			root.name = source.name + "(Clone)";
			root._transform._localPosition = place ? position : source._transform.position;
			root._transform._localRotation = place ? rotation : source._transform.rotation;
			Engine.Register(root);
			Engine.RefreshActive(root);
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<Component> sources)
		{
			GameObject go = new GameObject(source.name, true);
			go.tag = source.tag;
			go.isStatic = source.isStatic;
			go._activeSelf = source._activeSelf;
			Transform from = source._transform;
			Transform to = go._transform;
			to._localPosition = from._localPosition;
			to._localRotation = from._localRotation;
			to._localScale = from._localScale;
			map[source] = go;
			map[from] = to;
			foreach (Component c in source._components)
			{
				if (c is Transform || c._destroyed)
				{
					continue;
				}
				Component clone = (Component)Activator.CreateInstance(c.GetType(), true);
				clone._gameObject = go;
				go._components.Add(clone);
				map[c] = clone;
				sources.Add(c);
			}
			foreach (Transform child in from._children)
			{
				GameObject childClone = CloneTree(child._gameObject, map, sources);
				childClone._transform._parent = to;
				to._children.Add(childClone._transform);
			}
			return go;
		}

		static void CopyFields(object source, object target, Type type, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(kFlags))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || f.IsLiteral)
					{
						continue;
					}
					if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
					{
						continue;
					}
					object value;
					if (TryCopy(f.GetValue(source), f.FieldType, map, engine, depth, out value))
					{
						f.SetValue(target, value);
					}
				}
			}
		}

		/// <summary>The copy of a field's value for the clone; false when the engine would not copy it.</summary>
		static bool TryCopy(object value, Type declared, Dictionary<Object, Object> map, bool engine, int depth, out object result)
		{
			result = value;
			if (typeof(Object).IsAssignableFrom(declared))
			{
				Object o = (Object)value;
				Object mapped;
				if ((object)o != null && map.TryGetValue(o, out mapped))
				{
					result = mapped;
				}
				return true;
			}
			if (!engine && !IsSerializable(declared))
			{
				return false;
			}
			// A null array, List or serializable class field of a script stays null on the clone
			// here, whereas Unity's serializer never keeps null in such a field and gives the
			// clone an empty array or list or a new default instance.
			if (value == null || declared.IsValueType || declared == typeof(string))
			{
				return true;
			}
			if (declared.IsArray)
			{
				Type element = declared.GetElementType();
				Array array = (Array)value;
				Array copy = Array.CreateInstance(element, array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					object item;
					TryCopy(array.GetValue(i), element, map, engine, depth, out item);
					copy.SetValue(item, i);
				}
				result = copy;
				return true;
			}
			if (IsList(declared))
			{
				Type element = declared.GetGenericArguments()[0];
				IList copy = (IList)Activator.CreateInstance(declared);
				foreach (object entry in (IList)value)
				{
					object item;
					TryCopy(entry, element, map, engine, depth, out item);
					copy.Add(item);
				}
				result = copy;
				return true;
			}
			if (engine || depth >= kMaxDepth)
			{
				return true;
			}
			object nested = Activator.CreateInstance(declared, true);
			CopyFields(value, nested, declared, map, depth + 1);
			result = nested;
			return true;
		}

		static bool IsList(Type t)
		{
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		}

		/// <summary>Whether the engine serializes a script field of this type.</summary>
		static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
			{
				return true;
			}
			if (t.IsArray)
			{
				return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType()) && !t.GetElementType().IsArray && !IsList(t.GetElementType());
			}
			if (IsList(t))
			{
				Type element = t.GetGenericArguments()[0];
				return IsSerializable(element) && !element.IsArray && !IsList(element);
			}
			if (t.Assembly == typeof(Object).Assembly)
			{
				return t.IsValueType;
			}
			bool framework = t.Namespace != null && t.Namespace.StartsWith("System");
			return t.IsDefined(typeof(SerializableAttribute), false) && !framework && !t.IsAbstract && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t)
				&& (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null);
		}
	}
}

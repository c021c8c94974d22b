// Stand-in for the NGUI user-interface plug-in: its helpers for building and switching parts of
// the object hierarchy.
using UnityEngine;

/// <summary>
/// Helpers for adding children and components and for switching parts of the hierarchy on and off.
/// </summary>
public static class NGUITools
{
	/// <summary>
	/// Makes a copy of the prefab as a child of the parent, at the parent's origin with no
	/// rotation and unit scale.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject child = Object.Instantiate(prefab) as GameObject;
		Transform t = child.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		return child;
	}

	/// <summary>
	/// Returns the object's component of type T, adding one first when it has none.
	/// </summary>
	public static T AddMissingComponent<T>(this GameObject go) where T : Component
	{
		T component = go.GetComponent<T>();
		if (component == null)
		{
			component = go.AddComponent<T>();
		}
		return component;
	}

	/// <summary>
	/// Switches the object off, or switches it and everything under it on.
	/// </summary>
	public static void SetActive(GameObject go, bool state)
	{
		go.SetActive(state);
		if (!state)
		{
			return;
		}
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; i++)
		{
			SetActive(t.GetChild(i).gameObject, true);
		}
	}

	/// <summary>
	/// Switches each child of the object on (with everything under it) or off.
	/// </summary>
	public static void SetActiveChildren(GameObject go, bool state)
	{
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; i++)
		{
			SetActive(t.GetChild(i).gameObject, state);
		}
	}
}

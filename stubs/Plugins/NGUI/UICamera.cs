// Stand-in for the NGUI user-interface plug-in: the camera that sends touches to the user
// interface. No touch is sent here; it keeps track of the UI cameras.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Marks a camera as one that draws and takes input for the user interface.
/// </summary>
public class UICamera : MonoBehaviour
{
	private static readonly List<UICamera> _active = new List<UICamera>();

	/// <summary>
	/// The camera of the first enabled UI camera, or null when there is none.
	/// </summary>
	public static Camera mainCamera
	{
		get { return _active.Count > 0 ? _active[0].GetComponent<Camera>() : null; }
	}

	private void OnEnable()
	{
		_active.Add(this);
	}

	private void OnDisable()
	{
		_active.Remove(this);
	}
}

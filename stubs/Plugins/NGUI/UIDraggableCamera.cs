// Stand-in for the NGUI user-interface plug-in: a camera moved by dragging. No drag reaches it
// here; it keeps the scale its callers set.
using UnityEngine;

/// <summary>
/// Drags a camera; scale turns the drag distance into camera movement on each axis.
/// </summary>
public class UIDraggableCamera : MonoBehaviour
{
	public Vector2 scale = Vector2.one;
}

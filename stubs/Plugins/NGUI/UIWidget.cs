// Stand-in for the NGUI user-interface plug-in: the base of the drawn widgets. Nothing is drawn;
// a widget keeps its colour, its size and the object it is anchored to.
using UnityEngine;

/// <summary>
/// A widget of the user interface: colour, size in UI units, and an optional anchor target
/// whose position (and size, when it is a widget too) it takes when the anchors are updated.
/// </summary>
public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;

	/// <summary>
	/// The draw call that renders this widget; set only by a renderer, so it stays null here.
	/// </summary>
	public UIDrawCall drawCall;

	private Transform _anchorTarget;

	/// <summary>
	/// Anchors the widget to the given object.
	/// </summary>
	public void SetAnchor(GameObject target)
	{
		_anchorTarget = target != null ? target.transform : null;
	}

	/// <summary>
	/// Forgets any cached anchor state and lays the widget out on its anchor again.
	/// </summary>
	public void ResetAndUpdateAnchors()
	{
		UpdateAnchors();
	}

	/// <summary>
	/// Moves the widget onto its anchor target and takes the target widget's size.
	/// </summary>
	public void UpdateAnchors()
	{
		if (_anchorTarget == null)
		{
			return;
		}

		transform.position = _anchorTarget.position;
		UIWidget targetWidget = _anchorTarget.GetComponent<UIWidget>();
		if (targetWidget != null)
		{
			width = targetWidget.width;
			height = targetWidget.height;
		}
	}
}

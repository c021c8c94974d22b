// Stand-in for the NGUI user-interface plug-in: a scroll view. It moves its content and its
// panel's clip offset together; no touch reaches it here unless a caller sets isDragging.
using UnityEngine;

/// <summary>
/// Scrolls the content under it vertically: the content moves one way and the panel's clip
/// offset the other, so the panel looks further down the content.
/// </summary>
public class UIScrollView : MonoBehaviour
{
	private bool _hasStart;
	private Vector3 _startPosition;
	private Vector2 _startClipOffset;

	/// <summary>
	/// True while the user drags the content.
	/// </summary>
	public bool isDragging { get; set; }

	/// <summary>
	/// The panel that clips the content.
	/// </summary>
	public UIPanel panel
	{
		get { return GetComponent<UIPanel>(); }
	}

	/// <summary>
	/// Scrolls the view down the content by delta UI units (up for a negative delta).
	/// </summary>
	public void Scroll(float delta)
	{
		RememberStart();
		MoveRelative(new Vector3(0f, delta, 0f));
	}

	/// <summary>
	/// Puts the view back at the top of its content.
	/// </summary>
	public void ResetPosition()
	{
		RememberStart();
		transform.localPosition = _startPosition;
		UIPanel clip = panel;
		if (clip != null)
		{
			clip.clipOffset = _startClipOffset;
		}
	}

	/// <summary>
	/// Brings the view back to the top when it was scrolled above it. Returns whether it moved.
	/// </summary>
	public bool RestrictWithinBounds(bool instant)
	{
		RememberStart();
		float overTop = _startPosition.y - transform.localPosition.y;
		if (overTop <= 0f)
		{
			return false;
		}
		MoveRelative(new Vector3(0f, overTop, 0f));
		return true;
	}

	private void RememberStart()
	{
		if (_hasStart)
		{
			return;
		}
		_hasStart = true;
		_startPosition = transform.localPosition;
		UIPanel clip = panel;
		if (clip != null)
		{
			_startClipOffset = clip.clipOffset;
		}
	}

	private void MoveRelative(Vector3 offset)
	{
		transform.localPosition += offset;
		UIPanel clip = panel;
		if (clip != null)
		{
			clip.clipOffset -= new Vector2(offset.x, offset.y);
		}
	}
}

// Stand-in for the NGUI user-interface plug-in: a button. Nothing is drawn; it keeps its colours
// and whether it takes touches.
using UnityEngine;

/// <summary>
/// A button; a disabled button's collider is off, so it takes no touch.
/// </summary>
public class UIButton : MonoBehaviour
{
	/// <summary>
	/// Colour the button takes while the pointer is over it.
	/// </summary>
	public Color hover = Color.white;

	private bool _isEnabled = true;

	public bool isEnabled
	{
		get { return _isEnabled; }
		set
		{
			_isEnabled = value;
			Collider touchArea = GetComponent<Collider>();
			if (touchArea != null)
			{
				touchArea.enabled = value;
			}
		}
	}
}

// Stand-in for the NGUI user-interface plug-in: the root of a user interface, which scales the
// screen to a fixed height in UI units.
using UnityEngine;

/// <summary>
/// The top of a user interface. Its UI units are laid out for manualHeight, whatever the
/// screen's height in pixels.
/// </summary>
public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;

	/// <summary>
	/// UI units per screen pixel.
	/// </summary>
	public float pixelSizeAdjustment
	{
		get { return Screen.height > 0 ? (float)manualHeight / Screen.height : 1f; }
	}
}

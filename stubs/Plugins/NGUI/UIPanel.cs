// Stand-in for the NGUI user-interface plug-in: a panel. Nothing is drawn; the panel keeps its
// alpha and clip offset.
using UnityEngine;

/// <summary>
/// A group of widgets drawn together, with an alpha of its own and a clip offset that moves as
/// its scroll view scrolls.
/// </summary>
public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
	public Vector2 clipOffset;

	/// <summary>
	/// Width of the panel's view in UI units. The panel clips nothing, so it sees the whole
	/// screen, converted by the UI root above it.
	/// </summary>
	public float width
	{
		get
		{
			float adjustment = 1f;
			for (Transform t = transform; t != null; t = t.parent)
			{
				UIRoot root = t.GetComponent<UIRoot>();
				if (root != null)
				{
					adjustment = root.pixelSizeAdjustment;
					break;
				}
			}
			return Screen.width * adjustment;
		}
	}
}

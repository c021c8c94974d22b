using UnityEngine;

/// <summary>
/// Layers a 3D effect against a UI widget: its renderers are drawn just in front of or just
/// behind Target's draw call. Only the drawing depends on it; here the layering is kept for
/// whoever reads it back.
/// </summary>
public class RenderQueueModifier : MonoBehaviour
{
	#region Nested Types

	/// <summary>
	/// Which side of the target widget the effect is drawn on.
	/// </summary>
	public enum RenderQueueOrder
	{
		FRONT,
		BACK
	}

	#endregion

	#region Public Fields

	/// <summary>
	/// The widget the effect is layered against.
	/// </summary>
	public UIWidget Target;

	/// <summary>
	/// The side of Target the effect is drawn on.
	/// </summary>
	public RenderQueueOrder Order = RenderQueueOrder.FRONT;

	#endregion
}

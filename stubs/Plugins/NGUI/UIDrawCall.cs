// Stand-in for the NGUI user-interface plug-in: a draw call. Nothing is rendered, so no draw call
// is ever made; the type keeps the materials callers read.
using UnityEngine;

/// <summary>
/// The batch that renders a set of widgets.
/// </summary>
public class UIDrawCall : MonoBehaviour
{
	public Material baseMaterial;
	public Material dynamicMaterial;

	/// <summary>
	/// Frees the draw calls no longer in use. Nothing is rendered, so none is ever kept.
	/// </summary>
	public static void ReleaseInactive()
	{
	}
}

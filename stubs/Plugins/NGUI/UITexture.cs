// Stand-in for the NGUI user-interface plug-in: a texture widget. Nothing is drawn; the widget
// keeps its texture, material and shader.
using UnityEngine;

/// <summary>
/// A widget that shows a whole texture.
/// </summary>
public class UITexture : UIWidget
{
	public Texture mainTexture;
	public Material material;
	public Shader shader;
}

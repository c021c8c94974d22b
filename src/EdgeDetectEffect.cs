/*
 * Filters each rendered camera frame through the effect's material, even in the editor.
 */
using UnityEngine;

[AddComponentMenu("Image Effects/Edge Detection (Color)")]
[ExecuteInEditMode]
public class EdgeDetectEffect : ImageEffectBase
{
	public float threshold = 0.2f;

	// Called by camera to apply image effect
	void OnRenderImage (RenderTexture source, RenderTexture destination) {
		// The shader gets the square, so the default 0.2 arrives as 0.04.
		material.SetFloat("_Treshold", threshold * threshold);
		Graphics.Blit (source, destination, material);
	}
}

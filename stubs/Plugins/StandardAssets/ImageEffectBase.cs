// Stand-in for Unity Standard Assets' ImageEffectBase (base of full-screen image effects): the effect's
// material, made from its shader. Nothing is drawn here.

using UnityEngine;

public class ImageEffectBase : MonoBehaviour
{
	/// <summary>
	/// Shader the effect's material uses (set in the editor).
	/// </summary>

	public Shader shader;

	private Material _material;

	/// <summary>
	/// The effect's material, made from the shader on first use.
	/// </summary>

	protected Material material
	{
		get
		{
			if (_material == null) _material = new Material(shader);
			return _material;
		}
	}
}

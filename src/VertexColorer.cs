using UnityEngine;

/// <summary>
/// Tints a mesh through its vertex colours: setting Color paints every vertex of the mesh in this
/// object's MeshFilter with it.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
public class VertexColorer : MonoBehaviour
{
	#region Private Fields

	[SerializeField] private Color _color = Color.white;

	#endregion

	#region Properties

	/// <summary>
	/// The colour of every vertex of the mesh.
	/// </summary>
	public Color Color
	{
		get { return _color; }
		set
		{
			_color = value;
			ApplyColor();
		}
	}

	#endregion

	#region Private Methods

	private void ApplyColor()
	{
		Mesh mesh = GetComponent<MeshFilter>().mesh;
		Color[] colors = new Color[mesh.vertices.Length];
		for (int i = 0; i < colors.Length; i++)
		{
			colors[i] = _color;
		}
		mesh.colors = colors;
	}

	#endregion
}

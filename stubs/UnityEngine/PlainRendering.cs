// Stand-in for the Unity engine (UnityEngine): rendering. Cameras, renderers, materials, textures and meshes
// keep what is set on them and draw nothing. A camera projects points with plain perspective maths
// (60 degree vertical field of view, looking along its forward axis) so that screen and world agree.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TransparencySortMode
	{
		Orthographic = 2
	}

	public sealed class Camera : Behaviour
	{
		const float kFieldOfView = 60f;
		const float kNearClipPlane = 0.3f;

		Rect _rect = new Rect(0f, 0f, 1f, 1f);
		TransparencySortMode _transparencySortMode;

		/// <summary>The part of the screen drawn into, in 0..1 of its width and height.</summary>
		public Rect rect
		{
			get { return _rect; }
			set { _rect = value; }
		}

		public TransparencySortMode transparencySortMode
		{
			get { return _transparencySortMode; }
			set { _transparencySortMode = value; }
		}

		float PixelWidth { get { return _rect.width * Screen.width; } }
		float PixelHeight { get { return _rect.height * Screen.height; } }
		float Aspect { get { return PixelHeight > 0f ? PixelWidth / PixelHeight : 1f; } }
		float Focal { get { return 1f / (float)Math.Tan(kFieldOfView * Mathf.Deg2Rad / 2f); } }

		/// <summary>Pixels from the bottom left of the screen; z is the distance in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Rotate(Quaternion.Inverse(transform.rotation), position - transform.position);
			float z = local.z != 0f ? local.z : 1e-6f;
			float ndcX = local.x * Focal / Aspect / z;
			float ndcY = local.y * Focal / z;
			return new Vector3(
				_rect.x * Screen.width + (ndcX + 1f) / 2f * PixelWidth,
				_rect.y * Screen.height + (ndcY + 1f) / 2f * PixelHeight,
				local.z);
		}

		/// <summary>The world point at a viewport position (0..1 across the camera's rect) and a distance z.</summary>
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			return PointAt(position.x * 2f - 1f, position.y * 2f - 1f, position.z);
		}

		/// <summary>A ray from the camera through a screen point (pixels).</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			float ndcX = (position.x - _rect.x * Screen.width) / PixelWidth * 2f - 1f;
			float ndcY = (position.y - _rect.y * Screen.height) / PixelHeight * 2f - 1f;
			Vector3 origin = PointAt(ndcX, ndcY, kNearClipPlane);
			return new Ray(origin, origin - transform.position);
		}

		Vector3 PointAt(float ndcX, float ndcY, float distance)
		{
			Vector3 local = new Vector3(ndcX * Aspect / Focal * distance, ndcY / Focal * distance, distance);
			return transform.position + Quaternion.Rotate(transform.rotation, local);
		}
	}

	public class Renderer : Component
	{
		bool _enabled = true;
		Material[] _materials = new Material[0];
		/// <summary>The materials are this renderer's own copies (made by reading material/materials).</summary>
		bool _instanced;

		public bool enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

		public Material sharedMaterial
		{
			get { return _materials.Length > 0 ? _materials[0] : null; }
			set
			{
				if (_materials.Length == 0)
				{
					_materials = new Material[1];
				}
				_materials[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])_materials.Clone(); }
			set
			{
				_materials = value != null ? (Material[])value.Clone() : new Material[0];
				_instanced = false;
			}
		}

		/// <summary>The first material, copied for this renderer on first use, as the engine does.</summary>
		public Material material
		{
			get
			{
				Instance();
				return sharedMaterial;
			}
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				Instance();
				return sharedMaterials;
			}
			set { sharedMaterials = value; }
		}

		void Instance()
		{
			if (_instanced)
			{
				return;
			}
			for (int i = 0; i < _materials.Length; i++)
			{
				if (_materials[i] != null)
				{
					Material copy = new Material(_materials[i]);
					copy.name = _materials[i].name + " (Instance)";
					_materials[i] = copy;
				}
			}
			_instanced = true;
		}
	}

	public sealed class MeshRenderer : Renderer
	{
	}

	public sealed class SkinnedMeshRenderer : Renderer
	{
	}

	public sealed class SpriteRenderer : Renderer
	{
		Sprite _sprite;
		Color _color = Color.white;

		public Sprite sprite
		{
			get { return _sprite; }
			set { _sprite = value; }
		}

		public Color color
		{
			get { return _color; }
			set { _color = value; }
		}
	}

	/// <summary>Shader properties by name: colours, floats, textures and texture offsets.</summary>
	public class Material : Object
	{
		Dictionary<string, Color> _colors = new Dictionary<string, Color>();
		Dictionary<string, float> _floats = new Dictionary<string, float>();
		Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();

		internal Material()
		{
		}

		/// <summary>A material drawn with a shader (which draws nothing here).</summary>
		public Material(Shader shader)
		{
		}

		/// <summary>A copy of another material's properties.</summary>
		internal Material(Material source)
		{
			CopyFrom(source);
			name = source.name;
		}

		void CopyFrom(Material source)
		{
			_colors = new Dictionary<string, Color>(source._colors);
			_floats = new Dictionary<string, float>(source._floats);
			_textures = new Dictionary<string, Texture>(source._textures);
			_offsets = new Dictionary<string, Vector2>(source._offsets);
		}

		internal override Object CloneAsset()
		{
			Material copy = (Material)base.CloneAsset();
			copy.CopyFrom(this);
			return copy;
		}

		/// <summary>The main colour ("_Color").</summary>
		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		/// <summary>The main texture ("_MainTex").</summary>
		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public void SetColor(string propertyName, Color color)
		{
			_colors[propertyName] = color;
		}

		internal Color GetColor(string propertyName)
		{
			Color c;
			return _colors.TryGetValue(propertyName, out c) ? c : new Color(0f, 0f, 0f, 0f);
		}

		public void SetFloat(string propertyName, float value)
		{
			_floats[propertyName] = value;
		}

		public void SetTexture(string propertyName, Texture texture)
		{
			_textures[propertyName] = texture;
		}

		internal Texture GetTexture(string propertyName)
		{
			Texture t;
			return _textures.TryGetValue(propertyName, out t) ? t : null;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset)
		{
			_offsets[propertyName] = offset;
		}

		public Vector2 GetTextureOffset(string propertyName)
		{
			Vector2 v;
			return _offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero;
		}
	}

	public sealed class Shader : Object
	{
		internal Shader()
		{
		}

		/// <summary>Prepares every shader for drawing; nothing is drawn here, so there is nothing to prepare.</summary>
		public static void WarmupAllShaders()
		{
		}
	}

	public class Texture : Object
	{
		internal Texture()
		{
		}
	}

	public sealed class Texture2D : Texture
	{
		int _width;
		int _height;

		internal Texture2D()
		{
		}

		public Texture2D(int width, int height)
		{
			_width = width;
			_height = height;
		}
	}

	public sealed class RenderTexture : Texture
	{
		int _width;
		int _height;
		int _depth;

		public RenderTexture(int width, int height, int depth)
		{
			_width = width;
			_height = height;
			_depth = depth;
		}
	}

	public sealed class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0];
		int[] _triangles = new int[0];
		Vector2[] _uv = new Vector2[0];
		Color[] _colors = new Color[0];

		public Vector3[] vertices
		{
			get { return (Vector3[])_vertices.Clone(); }
			set { _vertices = (Vector3[])value.Clone(); }
		}

		public int[] triangles
		{
			get { return (int[])_triangles.Clone(); }
			set { _triangles = (int[])value.Clone(); }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])_uv.Clone(); }
			set { _uv = (Vector2[])value.Clone(); }
		}

		public Color[] colors
		{
			get { return (Color[])_colors.Clone(); }
			set { _colors = (Color[])value.Clone(); }
		}

		/// <summary>Normals are only used for lighting when drawing: nothing to work out here.</summary>
		public void RecalculateNormals()
		{
		}

		/// <summary>Reorders the mesh for the graphics card: nothing to do here.</summary>
		public void Optimize()
		{
		}
	}

	public sealed class MeshFilter : Component
	{
		Mesh _mesh;

		/// <summary>The filter's own mesh; as in the engine, one is made when none is set.</summary>
		public Mesh mesh
		{
			get { if (_mesh == null) _mesh = new Mesh(); return _mesh; }
			set { _mesh = value; }
		}

		public Mesh sharedMesh
		{
			get { return _mesh; }
			set { _mesh = value; }
		}
	}

	public sealed class Sprite : Object
	{
		internal Sprite()
		{
		}
	}

	public sealed class Graphics
	{
		/// <summary>Draws a texture into another through a material: nothing is drawn here.</summary>
		public static void Blit(Texture source, RenderTexture dest, Material mat)
		{
		}
	}
}

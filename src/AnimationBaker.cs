using UnityEngine;
using System.IO;

/// <summary>
/// Reads a unit type's baked idle animation: one mesh per frame, built from the vertex positions
/// stored for each frame. The data lives in Resources as a binary asset named after the unit type:
/// vertex count; triangle index count and the indices; one uv per vertex; frame count and, for
/// each frame, one position per vertex (all little-endian 32 bit ints and floats).
/// </summary>
public static class AnimationBaker
{
	#region Constants

	private const string kBakedDataResourcePath = "Animations/Baked/";

	#endregion

	#region Public Methods

	/// <summary>
	/// Reads the frames of unitType into its slot of bakedMeshes (see
	/// AnimationController.ConvertUnitTypeIntoBakesMeshIndex). A type without data keeps an empty
	/// slot.
	/// </summary>
	public static void ReadAnimationDataForUnit(UnitData.UnitType unitType, Mesh[][] bakedMeshes)
	{
		int index = AnimationController.Instance.ConvertUnitTypeIntoBakesMeshIndex(unitType);
		if (index < 0)
		{
			DebugBehaviour.LogWarning("AnimationBaker: no baked mesh slot for " + unitType);
			return;
		}

		TextAsset data = Resources.Load<TextAsset>(kBakedDataResourcePath + UnitData.GetResourceForUnitType(unitType));
		if (data == null)
		{
			DebugBehaviour.LogWarning("AnimationBaker: no baked animation data for " + unitType);
			return;
		}

		using (BinaryReader reader = new BinaryReader(new MemoryStream(data.bytes)))
		{
			int vertexCount = reader.ReadInt32();

			int[] triangles = new int[reader.ReadInt32()];
			for (int i = 0; i < triangles.Length; i++)
			{
				triangles[i] = reader.ReadInt32();
			}

			Vector2[] uv = new Vector2[vertexCount];
			for (int i = 0; i < vertexCount; i++)
			{
				uv[i] = new Vector2(reader.ReadSingle(), reader.ReadSingle());
			}

			Mesh[] frames = new Mesh[reader.ReadInt32()];
			Vector3[] vertices = new Vector3[vertexCount];
			for (int frame = 0; frame < frames.Length; frame++)
			{
				for (int i = 0; i < vertexCount; i++)
				{
					vertices[i] = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
				}

				Mesh mesh = new Mesh();
				mesh.name = string.Format("{0}_{1}", unitType, frame);
				mesh.vertices = vertices;
				mesh.uv = uv;
				mesh.triangles = triangles;
				mesh.RecalculateNormals();
				frames[frame] = mesh;
			}

			bakedMeshes[index] = frames;
		}
	}

	#endregion
}

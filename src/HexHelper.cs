/*
 * Builds hexagon geometry flat in the XZ plane at the centre's Y, with one corner at centre.z -
 * size: corner arrays, 2D half outlines, a filled fan mesh and a closed outline. It also measures
 * grid distance between hex coordinates. AreAdjacentHexes calls DistanceBetweenHexes, which calls
 * DistanceBetweenCoordinates.
 */
using UnityEngine;

public static class HexHelper 
{
	#region Constants

	/// <summary>
	/// Rounded sqrt(3)/2, the X offset of the side corners for circumradius size; size 2 gives
	/// 1.732.
	/// </summary>
	public const float kRoot3Div2 = 0.866f;
	static float kHalf = 0.5f;
	/// <summary>
	/// Also the index of the centre vertex in GetHexMeshForSize, whose arrays are filled at fixed
	/// indices 0 to 6, so a smaller value would overrun them.
	/// </summary>
	public static int kNumVerts = 6;
	#endregion

	#region Static Methods

	/// <summary>
	/// Corners go from -Z through the +X side to +Z and back along -X; the mesh and outline methods
	/// use the same order.
	/// </summary>
	public static Vector3[] GetHexCoordsForSize(float size, Vector3 v3Center)
	{
		Vector3[] verts = new Vector3[HexHelper.kNumVerts];

		// start at top and go around clockwise
		verts[0] = new Vector3(v3Center.x, v3Center.y, v3Center.z - size);
		verts[1] = new Vector3(v3Center.x + size * kRoot3Div2, v3Center.y, v3Center.z - size * kHalf);
		verts[2] = new Vector3(v3Center.x + size * kRoot3Div2, v3Center.y, v3Center.z + size * kHalf);
		verts[3] = new Vector3(v3Center.x, v3Center.y, v3Center.z + size);
		verts[4] = new Vector3(v3Center.x - size * kRoot3Div2, v3Center.y, v3Center.z + size * kHalf);
		verts[5] = new Vector3(v3Center.x - size * kRoot3Div2, v3Center.y, v3Center.z - size * kHalf);
		
		return verts;
	}
	// Create a new Hex Game Object 
	public static void CreateHexObject(float size, Vector3 v3Center)
	{
		// The mesh vertices already include v3Center, and the new object sits at the origin, so
		// the hex appears at v3Center in world space.
		Mesh meshHex = HexHelper.GetHexMeshForSize(size, v3Center);

		// Create a new GameObject for the Hex
		GameObject hexMeshObject = new GameObject("Hex");

		MeshFilter mf = hexMeshObject.AddComponent<MeshFilter>();
		mf.mesh = meshHex;

		MeshRenderer mr = hexMeshObject.AddComponent<MeshRenderer>();

		MeshCollider mc = hexMeshObject.AddComponent<MeshCollider>();
	}



	// First two corners look like left half of hex
	// 3rd point is top, 4th is bottom
	public static Vector2[] GetLeftHalfHexCoordForSize(float size, Vector2 center)
	{
		// In code, index 0 is at center.y - size, indices 1 and 2 are on the -x side, and index 3
		// is at center.y + size.
		Vector2[] leftHalf = new Vector2[4];

		leftHalf[0].x = center.x;
		leftHalf[0].y = center.y - size;

		leftHalf[1].x = center.x - size * kRoot3Div2;
		leftHalf[1].y = center.y - size * kHalf;

		leftHalf[2].x = center.x - size * kRoot3Div2;
		leftHalf[2].y = center.y + size * kHalf;

		leftHalf[3].x = center.x;
		leftHalf[3].y = center.y + size;
		
		return leftHalf;
	}

	// First two corners look like right half of hex
	// 3rd point is top, 4th is bottom
	public static Vector2[] GetRightHalfHexCoordForSize(float size, Vector2 center)
	{
		// Starts at center.y + size, where the left half ends, so left then right traces the whole
		// outline without a jump.
		Vector2[] rightHalf = new Vector2[4]; 

		rightHalf[0].x = center.x;
		rightHalf[0].y = center.y + size;

		rightHalf[1].x = center.x + size * kRoot3Div2; 
		rightHalf[1].y = center.y + size * kHalf;

		rightHalf[2].x = center.x + size * kRoot3Div2; 
		rightHalf[2].y = center.y - size * kHalf;

		rightHalf[3].x = center.x;
		rightHalf[3].y = center.y - size;
		
		return rightHalf;
	}
		  
	// Returns a filled hex object
	public static Mesh GetHexMeshForSize(float size, Vector3 v3Center)
	{
		// Create an array of the 6 corner vertices for a hex using size, plus the center
		Vector3[] verts = new Vector3[HexHelper.kNumVerts + 1];

		verts[0] = new Vector3(v3Center.x, v3Center.y, v3Center.z - size);
		verts[1] = new Vector3(v3Center.x + size * kRoot3Div2, v3Center.y, v3Center.z - size * kHalf);
		verts[2] = new Vector3(v3Center.x + size * kRoot3Div2, v3Center.y, v3Center.z + size * kHalf);
		verts[3] = new Vector3(v3Center.x, v3Center.y, v3Center.z + size);
		verts[4] = new Vector3(v3Center.x - size * kRoot3Div2, v3Center.y, v3Center.z + size * kHalf);
		verts[5] = new Vector3(v3Center.x - size * kRoot3Div2, v3Center.y, v3Center.z - size * kHalf);
		// The centre is the shared apex of all six fan triangles.
		verts[6] = new Vector3(v3Center.x, v3Center.y, v3Center.z);

		Mesh mesh = new Mesh();
		mesh.vertices = verts;


		// Create an array representing the 6 triangles of the hex, 
		// They are reprented as a clockwise order of their 3 vertices
		int[] tris = new int[] 
		{
			HexHelper.kNumVerts, 1, 0,
			HexHelper.kNumVerts, 2, 1,
			HexHelper.kNumVerts, 3, 2,
			HexHelper.kNumVerts, 4, 3,
			HexHelper.kNumVerts, 5, 4,
			HexHelper.kNumVerts, 0, 5,
		};
		// Each triangle is centre, next corner, corner, e.g. 6,1,0. That order is clockwise seen
		// from +Y, which Unity treats as the front face.
		mesh.triangles = tris;


		Vector2[] uvs = new Vector2[HexHelper.kNumVerts + 1];
		
		for (int i = 0; i < verts.Length; ++i)
		{
			// World X and Z become UVs directly. For centre (3,0,5) and size 1, vertex 0 gets uv
			// (3,4).
			uvs[i] = new Vector2(verts[i].x,  verts[i].z);
		}
		mesh.uv = uvs;
		
		// Must follow the triangle assignment, because normals are derived from the triangles.
		mesh.RecalculateNormals();
        
		return mesh;
	}
	// Returns a lined hex
	public static Vector3[] GetHexLineCoordsForSize(float size, Vector3 v3Center)
	{
		// Seven points, the last repeating the first, so the drawn outline closes.
		Vector3[] lines = new Vector3[HexHelper.kNumVerts + 1];
		// start at top and go around clockwise
		lines[0] = new Vector3(v3Center.x, v3Center.y, v3Center.z - size);
		lines[1] = new Vector3(v3Center.x + size * kRoot3Div2, v3Center.y, v3Center.z - size * kHalf);
		lines[2] = new Vector3(v3Center.x + size * kRoot3Div2, v3Center.y, v3Center.z + size * kHalf);
		lines[3] = new Vector3(v3Center.x, v3Center.y, v3Center.z + size);
		lines[4] = new Vector3(v3Center.x - size * kRoot3Div2, v3Center.y, v3Center.z + size * kHalf);
		lines[5] = new Vector3(v3Center.x - size * kRoot3Div2, v3Center.y, v3Center.z - size * kHalf);
		lines[6] = new Vector3(v3Center.x, v3Center.y, v3Center.z - size);
		return lines;
	}

	public static int DistanceBetweenHexes(HexController hex1, HexController hex2)
	{
		if( (hex1 == null) || (hex2 == null) )
		{
			DebugBehaviour.LogWarning("Input cannot be null.");
			// -1 marks null input; AreAdjacentHexes checks for null itself before calling.
			return -1;
		}

		if(hex1 == hex2)
		{
			// A reference shortcut; distinct hexes with equal coordinates also reach 0 through the
			// formula.
			return 0;
		}

		return DistanceBetweenCoordinates(hex1.Data.CoordinateX, hex1.Data.CoordinateZ, hex2.Data.CoordinateX, hex2.Data.CoordinateZ);
	}

	public static int DistanceBetweenCoordinates (int xCoord1, int yCoord1, int xCoord2, int yCoord2)
	{
		int xDistance = Mathf.Abs( xCoord2 - xCoord1);
		int yDistance = Mathf.Abs( yCoord2 - yCoord1);
		
		int du = 0;
		// Runs min(dx, dy) times. For (0,0) to (4,1): one pass leaves dx 3, dy 0, du 1; then 3/2
		// adds 1, giving 2.
		while(xDistance != 0 && yDistance != 0)
		{
			xDistance -= 1;
			yDistance -= 1;
			du++;
		}
		
		du += xDistance/2 + yDistance; 
		return du;
	}

	public static bool AreAdjacentHexes(HexController hex1, HexController hex2)
	{
		if( (hex1 == null) || (hex2 == null) )
		{
			return false;
		}
		// The same hex gives 0, so a hex is never adjacent to itself.
		return DistanceBetweenHexes(hex1, hex2) == 1;
	}

	public static int DistanceToPlayerEdge(HexController hex, int playerId)
	{
		// Player 0 measures to row 0 and any other id to row Height - 1; with Height 10 and z 3,
		// the results are 3 and 6.
		if( playerId == 0 )
		{
			return hex.Data.CoordinateZ;
		}
		return HexBoard.Height - hex.Data.CoordinateZ - 1;
	}
	
	#endregion
}

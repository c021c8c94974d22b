// Stand-in for the NGUI user-interface plug-in: a grid that lays its children out in cells.
using UnityEngine;

/// <summary>
/// Lays its active children out in one row, left to right, a cell apart.
/// </summary>
public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	/// <summary>
	/// Places each active child in the next cell.
	/// </summary>
	public void Reposition()
	{
		int cell = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (!child.gameObject.activeSelf)
			{
				continue;
			}
			child.localPosition = new Vector3(cell * cellWidth, 0f, child.localPosition.z);
			cell++;
		}
	}

	/// <summary>
	/// Moves the given object under the grid and lays the grid out again.
	/// </summary>
	public void AddChild(Transform child)
	{
		child.parent = transform;
		Reposition();
	}
}

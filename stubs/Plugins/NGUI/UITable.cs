// Stand-in for the NGUI user-interface plug-in: a table that stacks its children.
using UnityEngine;

/// <summary>
/// Stacks its active children top to bottom, each taking the height of its widget.
/// </summary>
public class UITable : MonoBehaviour
{
	/// <summary>
	/// Places each active child under the one before it.
	/// </summary>
	public void Reposition()
	{
		float y = 0f;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (!child.gameObject.activeSelf)
			{
				continue;
			}
			child.localPosition = new Vector3(0f, y, child.localPosition.z);
			UIWidget widget = child.GetComponent<UIWidget>();
			if (widget != null)
			{
				y -= widget.height;
			}
		}
	}
}

// Stand-in for the NGUI user-interface plug-in: a pop-up list. Nothing is drawn; it keeps its
// items and the data that goes with each.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A drop-down list of texts, each with an object of data.
/// </summary>
public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	public List<object> itemData = new List<object>();
}

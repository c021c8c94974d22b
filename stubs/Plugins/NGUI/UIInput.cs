// Stand-in for the NGUI user-interface plug-in: a text input field. Nothing is typed here; it
// keeps its value.
using UnityEngine;

/// <summary>
/// An editable text field.
/// </summary>
public class UIInput : MonoBehaviour
{
	public string value = string.Empty;
}

// Stand-in for the NGUI user-interface plug-in: a slider. Nothing is drawn; it keeps its value.
using UnityEngine;

/// <summary>
/// A slider whose value runs from 0 to 1.
/// </summary>
public class UISlider : MonoBehaviour
{
	private float _value = 1f;

	public float value
	{
		get { return _value; }
		set { _value = Mathf.Clamp01(value); }
	}
}

using UnityEngine;

/// <summary>
/// One unit's round icon in a unit queue; a click is reported through Tapped.
/// </summary>
public class GameUIUnitQueueIcon : MonoBehaviour
{
	public UITexture TexUnit;

	/// <summary>
	/// Starts empty so a click with no subscriber does not throw.
	/// </summary>
	public System.Action<GameUIUnitQueueIcon> Tapped = delegate { };

	private UnitController _model;

	public UnitController Model
	{
		get { return _model; }
	}

	public void LoadUnit(UnitController unit)
	{
		_model = unit;
		gameObject.SetActive(true);
		UITextureResourceWrapper.ResourceWrapperLoad(TexUnit, UnitData.GetCircleIconResourceForUnitType(unit.UnitData.UnitID));
	}

	/// <summary>
	/// Called by NGUI when the icon is clicked.
	/// </summary>
	public void OnClick()
	{
		Tapped(this);
	}

	private void OnDestroy()
	{
		Tapped = null;
		if (TexUnit != null)
		{
			UITextureResourceWrapper.ResourceWrapperUnload(TexUnit);
		}
	}
}

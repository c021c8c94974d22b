using UnityEngine;

/// <summary>
/// One army unit's tab in a deployment list: its icon, how many are left and what one costs. A
/// unit that cannot be deployed now is shown greyed; a click is reported through Clicked.
/// </summary>
public class GameUIDeployUnit : MonoBehaviour
{
	#region Data

	private static Color kColorUnavailable = new Color(0.4f, 0.4f, 0.4f);

	public UITexture TexUnit;
	public UILabel LblQty;
	public UILabel LblCost;
	public UISprite SpriteSelected;

	/// <summary>
	/// Starts empty so a click with no subscriber does not throw.
	/// </summary>
	public System.Action<GameUIDeployUnit> Clicked = delegate { };

	private PlayerArmyUnit _model;

	public PlayerArmyUnit Model
	{
		get { return _model; }
	}

	#endregion

	#region Public Methods

	public void LoadUnit(PlayerArmyUnit unit, bool isDeployable)
	{
		_model = unit;
		UITextureResourceWrapper.ResourceWrapperLoad(TexUnit, UnitData.GetCircleIconResourceForUnitType(unit.Type));
		LblQty.text = unit.Qty.ToString();
		LblCost.text = unit.Cost.ToString();

		Color tint = isDeployable ? Color.white : kColorUnavailable;
		TexUnit.color = tint;
		LblQty.color = tint;
		LblCost.color = tint;
	}

	public void SetSelected(bool isSelected)
	{
		SpriteSelected.gameObject.SetActive(isSelected);
	}

	#endregion

	#region Event Handlers

	/// <summary>
	/// Called by NGUI when the tab is clicked.
	/// </summary>
	public void OnClick()
	{
		Clicked(this);
	}

	private void OnDestroy()
	{
		Clicked = null;
		if (TexUnit != null)
		{
			UITextureResourceWrapper.ResourceWrapperUnload(TexUnit);
		}
	}

	#endregion
}

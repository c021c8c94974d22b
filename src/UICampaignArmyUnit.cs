/*
 * Displays one army unit entry. LoadUnit stores the unit as Model, loads its circle icon and shows
 * its quantity, and a click passes this component to the Selected handler.
 */
using UnityEngine;
using System;

public class UICampaignArmyUnit : MonoBehaviour
{
	public UITexture TextureUnit = null;
	public UILabel LblUnitQty = null;
	/// <summary>
	/// Starts as an empty delegate so OnClicked can invoke it before any handler is attached.
	/// </summary>
	public System.Action<UICampaignArmyUnit> Selected = new Action<UICampaignArmyUnit>(a => { });
	private PlayerArmyUnit _model = null;

	public PlayerArmyUnit Model
	{
		get { return _model; }
	}

	public void LoadUnit(PlayerArmyUnit unit)
	{
		this._model = unit;

		if(TextureUnit != null)
		{
			UITextureResourceWrapper.ResourceWrapperLoad(TextureUnit, UnitData.GetCircleIconResourceForUnitType(unit.Type));
		}

		LblUnitQty.text = unit.Qty.ToString();
	}

	private void OnDestroy()
	{
		Selected = null;

		if(TextureUnit != null)
		{
			UITextureResourceWrapper.ResourceWrapperUnload(TextureUnit);
		}
	}

	public void OnClicked()
	{
		Selected(this);
	}
}

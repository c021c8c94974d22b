using System;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// Reward that adds a number of one unit type to the campaign army.
/// </summary>
public class MissionRewardUnitQty : MissionRewardBase
{
	#region Member Variables

	private UnitData.UnitType		_unitType;
	
	#endregion // Member Variables

	#region Constructors

	/// <summary>
	/// Initializes a new instance of the <see cref="MissionRewardUnitQty"/> class.
	/// </summary>
	/// <param name="unitType">Unit type.</param>
	/// <param name="qty">Qty.</param>
	public MissionRewardUnitQty(UnitData.UnitType unitType, int qty)
	{
		_typeID = MissionRewardType.UnitQty;
		_unitType = unitType;
		_qty = qty;
		_description = string.Format(Localization.Get("MissionReward_UnitQty_Description"), _qty, UnitData.GetLocalizedName(_unitType));
		_iconResource = UnitData.GetCircleIconResourceForUnitType(_unitType);
	} // end Constructor

	/// <summary>
	/// Initializes a new instance of the <see cref="MissionRewardUnitQty"/> class.
	/// </summary>
	/// <param name="xmlReward">Xml element.</param>
	public MissionRewardUnitQty(XElement xmlReward)
	{
		_typeID = MissionRewardType.UnitQty;

		// Type
		if (xmlReward != null) 
		{
			// With no element the unit type stays at its enum default.
			_unitType = UnitData.UnitTypeParseString(xmlReward.Value);
		} // end if
		
		// Qty
		XAttribute qtyXML = (xmlReward != null) ? xmlReward.Attribute("qty") : null;

		// either they didn't specifiy a qty which defaults to 1, or the specified qty does not parse correctly
		if (qtyXML == null || !int.TryParse(qtyXML.Value, out _qty))
		{
			_qty = 1;
		} // end if

		_description = string.Format(Localization.Get("MissionReward_UnitQty_Description"), _qty, UnitData.GetLocalizedName(_unitType));
		_iconResource = UnitData.GetCircleIconResourceForUnitType(_unitType);

	} // end Constructor

	#endregion // Constructors

	#region Public Members

	public UnitData.UnitType UnitRewardType
	{
		get { return _unitType; }
	} // end UnitRewardType

	/// <summary>
	/// Executes the reward.
	/// </summary>
	public override void ExecuteReward()
	{
		// define, acquire, and attempt to update campaign data
		CampaignData data = PersistentGameObject.Instance.GetComponent<CampaignData>();

		// attempt to add a unit
		if (data != null)
		{
			data.AddUnitToArmy(_unitType, _qty);
		} // end if

	} // end ExecuteReward

	#endregion // Public Members


} // end class

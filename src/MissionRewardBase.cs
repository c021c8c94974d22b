using System;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// The mission reward base.
/// </summary>
public abstract class MissionRewardBase
{
	#region Member Variables

	/// <summary>
	/// Base for campaign rewards; subclasses set type, quantity, description and icon in their
	/// constructors.
	/// </summary>
	protected MissionRewardType		_typeID;

	protected int					_qty;

	protected string				_description;
	
	protected string				_iconResource;
	
	/// <summary>
	/// Rewards are shown on the mission panel unless a subclass clears this.
	/// </summary>
	protected bool					_isVisible		= true;

	#endregion // Member Variables

	#region Public Members

	/// <summary>
	/// Executes the reward.
	/// </summary>
	public abstract void ExecuteReward();

	/// <summary>
	/// Gets or sets the qty.
	/// </summary>
	/// <value>The qty.</value>
	public int Qty
	{
		get { return _qty; }
		set { _qty = value; }
	} // end Qty

	/// <summary>
	/// Gets the description.
	/// </summary>
	/// <value>The description.</value>
	public virtual string Description
	{
		get { return _description; }
	}

	/// <summary>
	/// Gets the icon resource path.
	/// </summary>
	/// <value>The icon resource path.</value>
	public string IconResourcePath
	{
		get { return _iconResource; }
	}

	/// <summary>
	/// Gets a value indicating whether this <see cref="MissionRewardBase"/> should be visible.
	/// </summary>
	/// <value><c>true</c> if show reward; otherwise, <c>false</c>.</value>
	public bool ShowReward
	{
		get { return _isVisible; }
	} // end ShowReward

	/// <summary>
	/// Returns a <see cref="System.String"/> that represents the current <see cref="MissionRewardBase"/>.
	/// </summary>
	/// <returns>A <see cref="System.String"/> that represents the current <see cref="MissionRewardBase"/>.</returns>
	public override string ToString()
	{
		return string.Format("[MissionRewardBase: Type={0} Qty={1}, Description={2}, IconResourcePath={3}]", _typeID, Qty, 
		                     Description, IconResourcePath);
	} // end ToString

	#endregion // Public Members

	#region Static Functions

	/// <summary>
	/// Deserialize the specified MissionRewardBase XElement.
	/// </summary>
	/// <returns>The deserialize.</returns>
	/// <param name="elementReward">XML element.</param>
	public static MissionRewardBase Deserialize(XElement elementReward)
	{
		// acquire the reward type string
		XAttribute typeXML = elementReward.Attribute("type");
		
		switch(typeXML.Value)
		{
		case "UnitQty": return new MissionRewardUnitQty(elementReward);
		case "Lore5": return new MissionRewardArcaneLore(elementReward);
		// Unit unlock rewards take no data from the element.
		case "UnlockRavos": return new MissionRewardRavosUnlock();
		case "UnlockMelaana": return new MissionRewardBloodSisterUnlock();
		case "LegendHunter": return new MissionRewardLegendHunter(elementReward);
		case "UnlockBaron": return new MissionRewardUnlockBaron();
		case "UnlockKellaran": return new MissionRewardUnlockKellaran();
		case "UnlockBandits": return new MissionRewardUnlockBandits();
		case "UnlockIronbound": return new MissionRewardUnlockIronbound();
		case "UnlockDoomBringer": return new MissionRewardUnlockDoomBringer();
		case "UnlockMission": return new MissionRewardUnlockMission(elementReward);
		case "UnlockAchievement": return new MissionRewardAchievement(elementReward);
		default: break;
		} // end switch
		
		Debug.LogWarning("Unknown type found: " + typeXML.Value);
		return null;
	} // end Deserialize

	#endregion // Static Functions

} // end MissionRewardBase

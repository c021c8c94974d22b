using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// Special reward that sets the starting lore to five.
/// </summary>
public class MissionRewardArcaneLore : MissionRewardSpecialBase
{
	public MissionRewardArcaneLore(XElement xmlReward)
	{
		_typeID = MissionRewardType.LoreBonus;

		// exit gracefully if we do not have valid xml data set
		if (xmlReward == null)
		{
			return;
		} // end if

		_description = Localization.Get("MissionReward_Lore_Description");
		_iconResource = "Campaign/Rewards/Special_LorePlus5_reward";

	} // end Constructor

	/// <summary>
	/// Executes the reward.
	/// </summary>
	public override void ExecuteReward()
	{
		// define, acquire, and attempt to update campaign data
		CampaignData data = PersistentGameObject.Instance.GetComponent<CampaignData>();

		// attempt to set the starting lore
		if (data != null)
		{
			// Sets five rather than adding, so granting it twice still gives five.
			data.StartingLoreQty = 5;
			DebugBehaviour.Log("Setting Starting Lore Qty:" + data.StartingLoreQty);
		} // end if

	} // end ExecuteReward

} // end class

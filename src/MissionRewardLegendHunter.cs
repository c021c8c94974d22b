using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// Special reward that unlocks the legend hunter in campaign data.
/// </summary>
public class MissionRewardLegendHunter : MissionRewardSpecialBase
{
	public MissionRewardLegendHunter(XElement xmlReward)
	{
		_typeID = MissionRewardType.LegendHunter;
		_description = Localization.Get("MissionReward_LegendHunter_Description");
		_iconResource = "Campaign/Rewards/Special_LegendHunter_reward";

	} // end Constructor

	/// <summary>
	/// Executes the reward.
	/// </summary>
	public override void ExecuteReward()
	{
		// define, acquire, and attempt to update campaign data
		CampaignData data = PersistentGameObject.Instance.GetComponent<CampaignData>();
		
		// attempt to unlock the legend hunter
		if (data != null)
		{
			data.LegendHunterUnlocked = true;
		} // end if

	} // end ExecuteReward

} // end class

using System;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// Hidden reward that unlocks an achievement named by the element text.
/// </summary>
public class MissionRewardAchievement : MissionRewardBase
{
	private readonly AchievementsManager.AchievementKeys _achievementKey;

	public MissionRewardAchievement(XElement elementReward)
	{
		// make the achievement reward invisible on the mission panel
		_isVisible = false;

		// On any failed check the key stays at its enum default, which ExecuteReward still
		// unlocks.
		if (elementReward == null)
		{
			DebugBehaviour.LogWarning("Reward xml is null");
			return;
		} // end if

		if (string.IsNullOrEmpty(elementReward.Value))
		{
			DebugBehaviour.LogWarning("Reward element value is null");
			return;
		} // end if

		// IsDefined checks the exact name, so Parse below cannot fail.
		if (!Enum.IsDefined(typeof(AchievementsManager.AchievementKeys), elementReward.Value))
		{
			DebugBehaviour.LogWarning("Achievement key is not defined in " + typeof(AchievementsManager.AchievementKeys));
			return;
		} // end if

		_achievementKey = (AchievementsManager.AchievementKeys)Enum.Parse(typeof(AchievementsManager.AchievementKeys), elementReward.Value);

	} // end Constructor

	public override void ExecuteReward()
	{
		AchievementsManager.UnlockAchievement(_achievementKey);

	} // end ExecuteReward

} // end class

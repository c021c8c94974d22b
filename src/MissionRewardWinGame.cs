/*
 * Reward with an empty icon path and a localized description; executing it only writes a log line.
 */
using UnityEngine;

public class MissionRewardWinGame : MissionRewardBase
{
	public MissionRewardWinGame()
	{
		_iconResource = string.Empty;
		_description = string.Format(Localization.Get("QuestReward_WinGame_Description"));
	} // end Constructor

	public override void ExecuteReward()
	{
		DebugBehaviour.Log("YOU WIN THE GAME!!!!");
	} // end ExecuteReward

} // end class

/*
 * Unlocks a mission whose Mission.TypeID name is the text of the reward element. A null element,
 * empty text, or a name that is not defined logs a warning and leaves the id as Invalid.
 * ExecuteReward logs the id and hands it to GameUnlocks.
 */
using System;
using System.Xml.Linq;
using UnityEngine;

public class MissionRewardUnlockMission : MissionRewardBase
{
	/// <summary>
	/// Holds Invalid until the constructor parses a defined name.
	/// </summary>
	Mission.TypeID			_unlockedMissionId		= Mission.TypeID.Invalid;
	
	public MissionRewardUnlockMission(XElement elementReward)
	{
		if (elementReward == null)
		{
			Debug.LogWarning("Reward element is null");
			return;
		} // end if

		if (string.IsNullOrEmpty(elementReward.Value))
		{
			DebugBehaviour.LogWarning("Reward element value is null");
			return;
		} // end if

		// parse String into Enum
		if (!Enum.IsDefined(typeof(Mission.TypeID), elementReward.Value))
		{
			DebugBehaviour.LogWarning(elementReward.Value + " is not defined for " + typeof(Mission.TypeID));
			return;
		} // end if

		// The IsDefined check above matches member names exactly, so Parse here cannot fail.
		_unlockedMissionId = (Mission.TypeID)Enum.Parse(typeof(Mission.TypeID), elementReward.Value);

	} // end Constructor

	public override void ExecuteReward()
	{
		DebugBehaviour.Log("Unlocking mission: " + _unlockedMissionId);
		GameUnlocks.AddUnlockedMission(_unlockedMissionId);

	} // end ExecuteReward

} // end class

/*
 * Works out which campaign missions are open from a CampaignData's completed list. It takes the
 * completed mission with the highest enum value, maps it through a fixed branching table to the
 * next one or two mission IDs, and wraps each ID in a new Mission. Some branches split and rejoin:
 * Campaign1 opens both 2A and 2B, and either of them leads to Campaign3. From Campaign10 onward
 * the two paths stay apart and end at 12A or 12B.
 */
using UnityEngine;
using System.Collections.Generic;

public class CampaignMissions : MonoBehaviour
{

	public Mission[] GetCurrentMissionsForCampaignData(CampaignData data)
	{
		Mission.TypeID mostRecentCompletedMission = GetLatestCompletedMissionID(data);
		Mission.TypeID[] missionIDs = GetActiveMissionsForLatestCompletedMission(mostRecentCompletedMission);

		Mission[] missions = new Mission[missionIDs.Length];
		for (int i = 0; i < missionIDs.Length; ++i)
		{
			missions[i] = new Mission(missionIDs[i]);
		}

		return missions;
	}

	/// <summary>
	/// Any ID not listed, including Invalid and the final missions 12A and 12B, yields an empty
	/// array.
	/// </summary>
	public Mission.TypeID[] GetActiveMissionsForLatestCompletedMission(Mission.TypeID mostRecentCompletedMission)
	{
		List<Mission.TypeID> activeMissions = new List<Mission.TypeID>();

		switch (mostRecentCompletedMission)
		{
			case Mission.TypeID.Campaign0:
				activeMissions.Add(Mission.TypeID.Campaign1);
				break;

			case Mission.TypeID.Campaign1:
				activeMissions.Add(Mission.TypeID.Campaign2A);
				activeMissions.Add(Mission.TypeID.Campaign2B);
				break;

			case Mission.TypeID.Campaign2A:
			case Mission.TypeID.Campaign2B:
				activeMissions.Add(Mission.TypeID.Campaign3);
				break;

			case Mission.TypeID.Campaign3:
				activeMissions.Add(Mission.TypeID.Campaign4A);
				activeMissions.Add(Mission.TypeID.Campaign4B);
				break;

			case Mission.TypeID.Campaign4A:
			case Mission.TypeID.Campaign4B:
				activeMissions.Add(Mission.TypeID.Campaign5);
				break;

			case Mission.TypeID.Campaign5:
				activeMissions.Add(Mission.TypeID.Campaign6);
				break;

			case Mission.TypeID.Campaign6:
				activeMissions.Add(Mission.TypeID.Campaign7A);
				activeMissions.Add(Mission.TypeID.Campaign7B);
				break;

			// The 7A and 7B paths each lead to their own 8, then rejoin at Campaign9.
			case Mission.TypeID.Campaign7A:
				activeMissions.Add(Mission.TypeID.Campaign8A);
				break;

			case Mission.TypeID.Campaign7B:
				activeMissions.Add(Mission.TypeID.Campaign8B);
				break;

			case Mission.TypeID.Campaign8A:
			case Mission.TypeID.Campaign8B:
				activeMissions.Add(Mission.TypeID.Campaign9);
				break;

			case Mission.TypeID.Campaign9:
				activeMissions.Add(Mission.TypeID.Campaign10A);
				activeMissions.Add(Mission.TypeID.Campaign10B);
				break;

			// 10A leads on to 11A or 11B and then 12A; 10B leads to 11C or 11D and then 12B.
			case Mission.TypeID.Campaign10A:
				activeMissions.Add(Mission.TypeID.Campaign11A);
				activeMissions.Add(Mission.TypeID.Campaign11B);
				break;

			case Mission.TypeID.Campaign10B:
				activeMissions.Add(Mission.TypeID.Campaign11C);
				activeMissions.Add(Mission.TypeID.Campaign11D);
				break;

			case Mission.TypeID.Campaign11A:
			case Mission.TypeID.Campaign11B:
				activeMissions.Add(Mission.TypeID.Campaign12A);
				break;

			case Mission.TypeID.Campaign11C:
			case Mission.TypeID.Campaign11D:
				activeMissions.Add(Mission.TypeID.Campaign12B);
				break;
		}

		return activeMissions.ToArray();
	}

	public Mission.TypeID GetLatestCompletedMissionID(CampaignData data)
	{
		Mission.TypeID[] completedMissions = data.GetCompletedMissions();
		// Starting from Invalid means an empty completed list returns Invalid and therefore opens
		// no missions.
		Mission.TypeID mostRecentCompleted = Mission.TypeID.Invalid;
		for (int i = 0; i < completedMissions.Length; ++i)
		{
			// The choice depends on the enum's numeric order. The second clause makes whatever
			// entry follows a held Campaign0 replace it, whatever its value.
			if ( ((int)completedMissions[i] > (int)mostRecentCompleted) || mostRecentCompleted == Mission.TypeID.Campaign0)
			{
				mostRecentCompleted = completedMissions[i];
			}
		}
		return mostRecentCompleted;
	}
}

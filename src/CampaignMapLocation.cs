/*
 * Attaches a campaign mission ID, set in the inspector, to a scene object.
 */
using UnityEngine;

public class CampaignMapLocation : MonoBehaviour
{   
	public Mission.TypeID MissionID;
}

/*
 * Empty abstract base shared by the lore and legend hunter rewards.
 */
using UnityEngine;

public abstract class MissionRewardSpecialBase : MissionRewardBase
{

}

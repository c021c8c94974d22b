/*
 * Rewards that unlock a unit type. The abstract base stores the unit type, tags the reward as
 * UnlockUnit, and takes its icon from that unit type. ExecuteReward logs the unlock and then calls
 * PerformUnitUnlock, which each subclass overrides to set its own GameUnlocks flag. Deserialize
 * builds these from the "UnlockMelaana" and "UnlockRavos" types.
 */
using UnityEngine;

public class MissionRewardBloodSisterUnlock : MissionRewardUnitUnlock
{
	public MissionRewardBloodSisterUnlock()
		: base(UnitData.UnitType.Uthuk_BloodSister, Localization.Get("MissionReward_UnlockBloodSister_Description"))
	{
	} // end Constructor

	protected override void PerformUnitUnlock()
	{
		GameUnlocks.UnlockMalaana = true;
	} // end PerformUnitUnlock

} // end class

public class MissionRewardRavosUnlock : MissionRewardUnitUnlock
{
	public MissionRewardRavosUnlock()
		: base(UnitData.UnitType.Uthuk_Ravos, Localization.Get("MissionReward_UnlockRavos_Description"))
	{
	} // end Constructor

	protected override void PerformUnitUnlock()
	{
		GameUnlocks.UnlockRavos = true;		
	} // end PerformUnitUnlock

} // end Class

public abstract class MissionRewardUnitUnlock : MissionRewardBase
{
	protected UnitData.UnitType		_unitTypeToUnlock;

	/// <summary>
	/// Chains to the two-argument constructor with string.Empty, so Description returns an empty
	/// string rather than null.
	/// </summary>
	public MissionRewardUnitUnlock(UnitData.UnitType unitTypeToUnlock)
		: this(unitTypeToUnlock, string.Empty)
	{
	} // end Constructor

	public MissionRewardUnitUnlock(UnitData.UnitType unitTypeToUnlock, string description)
	{
		_unitTypeToUnlock = unitTypeToUnlock;
		_typeID = MissionRewardType.UnlockUnit;
		_iconResource = UnitData.GetCircleIconResourceForUnitType( unitTypeToUnlock );
		_description = description;
	} // end Constructor

	/// <summary>
	/// Subclasses override PerformUnitUnlock rather than this method, so every unlock gets logged
	/// the same way.
	/// </summary>
	public override void ExecuteReward()
	{
		DebugBehaviour.Log("Unlocked " + _unitTypeToUnlock + " for Multiplayer");
		PerformUnitUnlock();	
	} // end ExecuteReward

	protected abstract void PerformUnitUnlock();
} // end MissionRewardUnitUnlock

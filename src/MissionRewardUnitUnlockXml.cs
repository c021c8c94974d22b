/*
 * Parameterless unlock rewards that Deserialize builds from "UnlockBandits", "UnlockBaron",
 * "UnlockKellaran", "UnlockIronbound" and "UnlockDoomBringer". Each one sets a single GameUnlocks
 * flag when executed.
 */
using UnityEngine;

public class MissionRewardUnlockBandits : MissionRewardUnitUnlock
{
	/// <summary>
	/// Uses the one-argument base constructor, so the description is empty.
	/// </summary>
	public MissionRewardUnlockBandits()
		: base(UnitData.UnitType.Bandit_Swordsman)
	{
		// Set after the base constructor has run, so ShowReward returns false for this reward.
		_isVisible = false;
	} // end Constructor
	
	protected override void PerformUnitUnlock()
	{
		GameUnlocks.UnlockBandits = true;
	} // end PerformUnitUnlock
	
} // end class

public class MissionRewardUnlockBaron : MissionRewardUnitUnlock
{
	/// <summary>
	/// Has a localized description but is still hidden, because _isVisible is set to false below.
	/// </summary>
	public MissionRewardUnlockBaron()
		: base(UnitData.UnitType.Daqan_Baron, Localization.Get("MissionReward_UnlockBaron_Description"))
	{
		_isVisible = false;
	} // end Constructor
	
	protected override void PerformUnitUnlock()
	{
		GameUnlocks.UnlockBaron = true;		
	} // end PerformUnitUnlock
	
} // end Class

public class MissionRewardUnlockKellaran : MissionRewardUnitUnlock
{
	/// <summary>
	/// Like the bandit reward, it has no description and is hidden.
	/// </summary>
	public MissionRewardUnlockKellaran()
		: base(UnitData.UnitType.Daqan_KelleranCavalry)
	{
		_isVisible = false;
	} // end Constructor
	
	protected override void PerformUnitUnlock()
	{
		GameUnlocks.UnlockKellaran = true;		
	} // end PerformUnitUnlock
} // end class

public class MissionRewardUnlockIronbound : MissionRewardUnitUnlock
{
	/// <summary>
	/// Keeps the default _isVisible of true, so ShowReward reports this unlock.
	/// </summary>
	public MissionRewardUnlockIronbound()
		: base(UnitData.UnitType.Daqan_Ironbound, Localization.Get("MissionReward_UnlockIronbound_Description"))
	{
	} // end Constructor
	
	protected override void PerformUnitUnlock()
	{
		GameUnlocks.UnlockIronbound = true;		
	} // end PerformUnitUnlock
} // end class

public class MissionRewardUnlockDoomBringer : MissionRewardUnitUnlock
{
	public MissionRewardUnlockDoomBringer()
		: base(UnitData.UnitType.Uthuk_DoomBringer, Localization.Get("MissionReward_UnlockDoomBringer_Description"))
	{
	} // end Constructor
	
	protected override void PerformUnitUnlock()
	{
		GameUnlocks.UnlockDoomBringer = true;
	} // end PerformUnitUnlock
} // end class

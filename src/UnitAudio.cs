/*
 * Resolves, for each unit, which sound hook to play in each of eight situations. When Unity runs
 * Awake on the component, it reads the UnitData on the same GameObject, takes its UnitID and calls
 * the static GetSoundHookForUnitAndSituation once per UnitSoundType. Each result is cached in a
 * public field for other code to read. That static method is a two-level lookup: a switch on unit
 * type picks a private per-unit method, and that method's switch on sound type returns the hook.
 * SoundHookID.Invalid comes back whenever either switch finds no match. The only lookup that reads
 * outside state is the Ravos death sound, which checks the current mission through
 * GameController.Instance.
 */
using UnityEngine;

/// <summary>
/// This class defines an enum of Unit Sound Types, and allows mapping of defined sounds 
/// to their correct SoundHooks.
/// </summary>
public class UnitAudio: MonoBehaviour
{
    #region Class Members

	/// <summary>
	/// The situations a unit may need a sound for. Each per-unit method maps only a subset of
	/// these, and any member a unit does not handle resolves to SoundHookID.Invalid, so callers
	/// must expect Invalid for any value.
	/// </summary>
	public enum UnitSoundType
	{
		Select,
		Confirm,
		Move,
		Attack,
		/// <summary>
		/// Only the BloodSister and Grotesque mappings handle this value; for every other unit it
		/// resolves to Invalid.
		/// </summary>
		AttackRanged,
		/// <summary>
		/// Mapped for eight units: Roc, ChaosLord, Ravos, BanditKing, Baron, Caravan, BloodSister
		/// and DoomBringer. Their hook names differ, ending in either _TakeDamage or _Damage.
		/// </summary>
		Damage,
		Death,
		/// <summary>
		/// Not mapped for the three bandit types, the caravan, sheep, pig or peasant, which all get
		/// Invalid here.
		/// </summary>
		Retreat
	};

	//NOTE: UnitType enum now lives in UnitData.cs
	
	[HideInInspector]
	public SoundHookID HookUnitSelect;

	/// <summary>
	/// This and the other hook fields are public but hidden in the Inspector. Whenever a UnitData
	/// is present, Awake overwrites each of them from the unit type, so values set elsewhere before
	/// Awake do not survive.
	/// </summary>
	[HideInInspector]
	public SoundHookID HookUnitConfirm;

	[HideInInspector]
	public SoundHookID HookMovement;

	[HideInInspector]
	public SoundHookID HookAttack;

	/// <summary>
	/// Holds Invalid after Awake for every unit type except Uthuk_BloodSister and Uthuk_Grotesque.
	/// </summary>
	[HideInInspector]
	public SoundHookID HookAttackRanged;
	
	[HideInInspector]
	public SoundHookID HookTakeDamage;

	/// <summary>
	/// For Uthuk_Ravos this is decided once, from the mission current when Awake runs; a later
	/// mission change does not update it.
	/// </summary>
	[HideInInspector]
	public SoundHookID HookDeath;
	
	/// <summary>
	/// Invalid after Awake for the three bandit types and all four non-combatant types.
	/// </summary>
	[HideInInspector]
	public SoundHookID HookRetreat;

    #endregion
	
	/// <summary>
	/// This should be called once at creation of a unit.
	/// </summary>
	public void Awake()
	{	
		// GetComponent only searches this GameObject, so UnitData must sit on the same object as
		// this component, not on a parent or child.
		UnitData unitData = this.GetComponent<UnitData>();
		
		// Without UnitData there is no unit type to look up, so every hook field keeps whatever
		// value it already had rather than being set to Invalid.
		if(unitData == null)
		{
			return;	
		}
		
		// Read once. Changing UnitID after Awake does not refresh the hook fields, because nothing
		// else in this class reassigns them.
		UnitData.UnitType unitType = unitData.UnitID;
		
		// Each call is independent and repeats the unit-type dispatch. For example, a
		// Daqan_Peasant gets Unit_Peasant_Select_Initial here and Unit_Peasant_Select_Confirm
		// below, while its Attack, AttackRanged, Damage and Retreat fields all end up Invalid.
		HookUnitSelect  = UnitAudio.GetSoundHookForUnitAndSituation(unitType, UnitSoundType.Select);
		HookUnitConfirm = UnitAudio.GetSoundHookForUnitAndSituation(unitType, UnitSoundType.Confirm);
		HookMovement    = UnitAudio.GetSoundHookForUnitAndSituation(unitType, UnitSoundType.Move);
		
		HookAttack      = UnitAudio.GetSoundHookForUnitAndSituation(unitType, UnitSoundType.Attack);
		HookAttackRanged= UnitAudio.GetSoundHookForUnitAndSituation(unitType, UnitSoundType.AttackRanged);
		HookTakeDamage  = UnitAudio.GetSoundHookForUnitAndSituation(unitType, UnitSoundType.Damage);
		// For Uthuk_Ravos this call reads GameController.Instance.CurrentMission, so both must be
		// set up before such a unit wakes.
		HookDeath       = UnitAudio.GetSoundHookForUnitAndSituation(unitType, UnitSoundType.Death);
		HookRetreat     = UnitAudio.GetSoundHookForUnitAndSituation(unitType, UnitSoundType.Retreat);
	}
	
	/// <summary>
	/// Static, so it can be called without an instance. Trace: (Daqan_Roc, Damage) goes to
	/// RocSounds and returns Unit_Roc_TakeDamage. (Daqan_Caravan, Select) goes to CaravanSounds,
	/// which has no Select case, and returns Invalid.
	/// </summary>
	public static SoundHookID GetSoundHookForUnitAndSituation(UnitData.UnitType unitTypeID, UnitSoundType unitSound) 
	{
		switch(unitTypeID)
		{
			case UnitData.UnitType.Bandit_King:
				return BanditKingSounds(unitSound);

			case UnitData.UnitType.Bandit_Crossbowman:
				return BanditCrossbowmanSounds(unitSound);
				
			// Bandit_Swordsman uses the generic Bandit hooks, while the king and crossbowman each
			// have their own sets.
			case UnitData.UnitType.Bandit_Swordsman:
				return BanditSounds(unitSound);

			case UnitData.UnitType.Daqan_Baron:
				return BaronSounds(unitSound);
			
			case UnitData.UnitType.Daqan_CitadelGuard:
				return CitadelGuardSounds(unitSound);
				
			case UnitData.UnitType.Daqan_YeomanArcher:
				return YeomanArcherSounds(unitSound);
			
			case UnitData.UnitType.Daqan_RiverwatchRider:
				return RiverwatchRiderSounds(unitSound);
				
			case UnitData.UnitType.Daqan_KelleranCavalry:
				return KellaranCavalrySounds(unitSound);
				
			case UnitData.UnitType.Daqan_Roc:
				return RocSounds(unitSound);

			case UnitData.UnitType.Daqan_RuneGolem:
				return RuneGolemSounds(unitSound);
				
			case UnitData.UnitType.Uthuk_BloodHarvester:
				return BloodHarvesterSounds(unitSound);
				
			case UnitData.UnitType.Uthuk_ChaosLord:
				return ChaosLordSounds(unitSound);
				
			case UnitData.UnitType.Uthuk_Fleshripper:
				return FleshRipperSounds(unitSound);
				
			case UnitData.UnitType.Uthuk_Obscene:
				return ObsceneSounds(unitSound);

			case UnitData.UnitType.Uthuk_ViperLegion:
				return ViperLegionSounds(unitSound);

			case UnitData.UnitType.Uthuk_Ravos:
				return RavosSounds(unitSound);
				
			case UnitData.UnitType.Uthuk_BloodSister:
				return BloodSisterSounds(unitSound);

			case UnitData.UnitType.Daqan_Caravan:
				return CaravanSounds(unitSound);
			
			case UnitData.UnitType.Daqan_Peasant:
				return PeasantSounds(unitSound);
				
			case UnitData.UnitType.Daqan_Livestock_Sheep:
				return SheepSounds(unitSound);
			
			case UnitData.UnitType.Daqan_Livestock_Pig:
				return PigSounds(unitSound);
			
			case UnitData.UnitType.Uthuk_Grotesque:
				return GrotesqueSounds(unitSound);
			
			case UnitData.UnitType.Uthuk_DoomBringer:
				return DoomBringerSounds(unitSound);
				
			case UnitData.UnitType.Daqan_GreyhavenBattlemage:
				return GreyhavenBattlemageSounds(unitSound);
				
			case UnitData.UnitType.Daqan_Ironbound:
				return IronBoundSounds(unitSound);
				
			// Any UnitType value without a case here falls out to Invalid instead of failing. This
			// includes one added to the enum without a matching case and per-unit method.
			default:
				break;
		}
		
		// Reached only through the default case, since every listed case returns directly.
		return SoundHookID.Invalid;
	}
	
	/// <summary>
	/// Each per-unit method below has the same shape: a switch whose cases return a hook directly,
	/// with unmatched sound types falling past the switch to Invalid. This one maps six types and
	/// leaves AttackRanged and Damage unmapped.
	/// </summary>
	private static SoundHookID CitadelGuardSounds(UnitSoundType soundType)
	{
		switch(soundType)
		{
			case UnitSoundType.Attack:
				return SoundHookID.Unit_CitadelGuard_Attack;
				
			case UnitSoundType.Select:
				return SoundHookID.Unit_CitadelGuard_Select_Initial;
				
			case UnitSoundType.Confirm:
				return SoundHookID.Unit_CitadelGuard_Select_Confirm;
				
			case UnitSoundType.Death:
				return SoundHookID.Unit_CitadelGuard_Death;
				
			case UnitSoundType.Move:
				return SoundHookID.Unit_CitadelGuard_Move;				

			case UnitSoundType.Retreat:
				return SoundHookID.Unit_CitadelGuard_Retreat;
		}
		
		return SoundHookID.Invalid;
	}
	
	/// <summary>
	/// Maps the same six sound types as CitadelGuardSounds, with no AttackRanged or Damage.
	/// </summary>
	private static SoundHookID YeomanArcherSounds(UnitSoundType soundType)
	{
		switch(soundType)
		{		
			case UnitSoundType.Attack:
				return SoundHookID.Unit_YeomanArcher_Attack;
				
			case UnitSoundType.Select:
				return SoundHookID.Unit_YeomanArcher_Select_Initial;
				
			case UnitSoundType.Confirm:
				return SoundHookID.Unit_YeomanArcher_Select_Confirm;
				
			case UnitSoundType.Death:
				return SoundHookID.Unit_YeomanArcher_Death;
				
			case UnitSoundType.Move:
				return SoundHookID.Unit_YeomanArcher_Move;				
				
			case UnitSoundType.Retreat:
				return SoundHookID.Unit_YeomanArcher_Retreat;
		}
		
		return SoundHookID.Invalid;		
	}
	
	private static SoundHookID RiverwatchRiderSounds(UnitSoundType soundType)
	{
		switch(soundType)
		{		
			case UnitSoundType.Attack:
				return SoundHookID.Unit_RiverwatchRider_Attack;
				
			case UnitSoundType.Select:
				return SoundHookID.Unit_RiverwatchRider_Select_Initial;
				
			case UnitSoundType.Confirm:
				return SoundHookID.Unit_RiverwatchRider_Select_Confirm;
				
			case UnitSoundType.Death:
				return SoundHookID.Unit_RiverwatchRider_Death;
				
			case UnitSoundType.Move:
				return SoundHookID.Unit_RiverwatchRider_Move;				
				
			case UnitSoundType.Retreat:
				return SoundHookID.Unit_RiverwatchRider_Retreat;
		}
		
		return SoundHookID.Invalid;		
	}

	private static SoundHookID KellaranCavalrySounds(UnitSoundType soundType)
	{
		switch(soundType)
		{		
			case UnitSoundType.Attack:
				return SoundHookID.Unit_KellaranCavalry_Attack;
				
			case UnitSoundType.Select:
				return SoundHookID.Unit_KellaranCavalry_Select_Initial;
				
			case UnitSoundType.Confirm:
				return SoundHookID.Unit_KellaranCavalry_Select_Confirm;
				
			case UnitSoundType.Death:
				return SoundHookID.Unit_KellaranCavalry_Death;
				
			case UnitSoundType.Move:
				return SoundHookID.Unit_KellaranCavalry_Move;				
				
			case UnitSoundType.Retreat:
				return SoundHookID.Unit_KellaranCavalry_Retreat;
		}
		
		return SoundHookID.Invalid;
	}
	
	/// <summary>
	/// Maps seven types: the citadel guard's six plus Damage, returned as Unit_Roc_TakeDamage.
	/// </summary>
	private static SoundHookID RocSounds(UnitSoundType soundType)
	{
		switch(soundType)
		{		
			case UnitSoundType.Attack:
				return SoundHookID.Unit_Roc_Attack;
				
			case UnitSoundType.Select:
				return SoundHookID.Unit_Roc_Select_Initial;
				
			case UnitSoundType.Confirm:
				return SoundHookID.Unit_Roc_Select_Confirm;
				
			case UnitSoundType.Death:
				return SoundHookID.Unit_Roc_Death;
				
			case UnitSoundType.Move:
				return SoundHookID.Unit_Roc_Move;				
				
			case UnitSoundType.Retreat:
				return SoundHookID.Unit_Roc_Retreat;
				
			case UnitSoundType.Damage:
				return SoundHookID.Unit_Roc_TakeDamage;
		}
		
		return SoundHookID.Invalid;
	}

	private static SoundHookID RuneGolemSounds(UnitSoundType soundType)
	{
		switch(soundType)
		{		
			case UnitSoundType.Attack:
				return SoundHookID.Unit_RuneGolem_Attack;
				
			case UnitSoundType.Select:
				return SoundHookID.Unit_RuneGolem_Select_Initial;
				
			case UnitSoundType.Confirm:
				return SoundHookID.Unit_RuneGolem_Select_Confirm;
				
			case UnitSoundType.Death:
				return SoundHookID.Unit_RuneGolem_Death;
				
			case UnitSoundType.Move:
				return SoundHookID.Unit_RuneGolem_Move;				
				
			case UnitSoundType.Retreat:
				return SoundHookID.Unit_RuneGolem_Retreat;
		}
		
		return SoundHookID.Invalid;
	}
	
	private static SoundHookID BloodHarvesterSounds(UnitSoundType soundType)
	{
		switch(soundType)
		{		
			case UnitSoundType.Attack:
				return SoundHookID.Unit_BloodHarvester_Attack;
				
			case UnitSoundType.Select:
				return SoundHookID.Unit_BloodHarvester_Select_Initial;
				
			case UnitSoundType.Confirm:
				return SoundHookID.Unit_BloodHarvester_Select_Confirm;
				
			case UnitSoundType.Death:
				return SoundHookID.Unit_BloodHarvester_Death;
				
			case UnitSoundType.Move:
				return SoundHookID.Unit_BloodHarvester_Move;				
				
			case UnitSoundType.Retreat:
				return SoundHookID.Unit_BloodHarvester_Retreat;
		}
		
		return SoundHookID.Invalid;
	}

	/// <summary>
	/// Also maps Damage, to Unit_ChaosLord_TakeDamage, giving seven handled types.
	/// </summary>
	private static SoundHookID ChaosLordSounds(UnitSoundType soundType)
	{
		switch(soundType)
		{		
			case UnitSoundType.Attack:
				return SoundHookID.Unit_ChaosLord_Attack;
				
			case UnitSoundType.Select:
				return SoundHookID.Unit_ChaosLord_Select_Initial;
				
			case UnitSoundType.Confirm:
				return SoundHookID.Unit_ChaosLord_Select_Confirm;
				
			case UnitSoundType.Death:
				return SoundHookID.Unit_ChaosLord_Death;
				
			case UnitSoundType.Move:
				return SoundHookID.Unit_ChaosLord_Move;				
				
			case UnitSoundType.Retreat:
				return SoundHookID.Unit_ChaosLord_Retreat;
				
			case UnitSoundType.Damage:
				return SoundHookID.Unit_ChaosLord_TakeDamage;
		}
		
		return SoundHookID.Invalid;
	}

	private static SoundHookID FleshRipperSounds(UnitSoundType soundType)
	{
		switch(soundType)
		{		
			case UnitSoundType.Attack:
				return SoundHookID.Unit_FleshRipper_Attack;
				
			case UnitSoundType.Select:
				return SoundHookID.Unit_FleshRipper_Select_Initial;
				
			case UnitSoundType.Confirm:
				return SoundHookID.Unit_FleshRipper_Select_Confirm;
				
			case UnitSoundType.Death:
				return SoundHookID.Unit_FleshRipper_Death;
				
			case UnitSoundType.Move:
				return SoundHookID.Unit_FleshRipper_Move;				
				
			case UnitSoundType.Retreat:
				return SoundHookID.Unit_FleshRipper_Retreat;
		}
		
		return SoundHookID.Invalid;
	}
	
	private static SoundHookID ObsceneSounds(UnitSoundType soundType)
	{
		switch(soundType)
		{		
			case UnitSoundType.Attack:
				return SoundHookID.Unit_Obscene_Attack;
				
			case UnitSoundType.Select:
				return SoundHookID.Unit_Obscene_Select_Initial;
				
			case UnitSoundType.Confirm:
				return SoundHookID.Unit_Obscene_Select_Confirm;
				
			case UnitSoundType.Death:
				return SoundHookID.Unit_Obscene_Death;
				
			case UnitSoundType.Move:
				return SoundHookID.Unit_Obscene_Move;				
				
			case UnitSoundType.Retreat:
				return SoundHookID.Unit_Obscene_Retreat;
		}
		
		return SoundHookID.Invalid;
	}

	/// <summary>
	/// Maps seven types, including Damage. The Death case is the one lookup in this class whose
	/// result depends on game state rather than only on its arguments.
	/// </summary>
	private static SoundHookID RavosSounds(UnitSoundType soundType)
	{
		switch(soundType)
		{		
			case UnitSoundType.Attack:
				return SoundHookID.Unit_Ravos_Attack;
				
			case UnitSoundType.Select:
				return SoundHookID.Unit_Ravos_Select_Initial;
				
			case UnitSoundType.Confirm:
				return SoundHookID.Unit_Ravos_Select_Confirm;
				
			case UnitSoundType.Death:
				// Requires GameController.Instance and its CurrentMission to be non-null whenever
				// a Ravos death hook is resolved.
				if(GameController.Instance.CurrentMission.MissionID != Mission.TypeID.Campaign12B)
				{
					return SoundHookID.Unit_Ravos_DeathSkirmish;
				}
				
				// In mission Campaign12B the Ravos death yields Invalid, so HookDeath holds
				// Invalid for Ravos units awakened in that mission. In any other mission it is
				// Unit_Ravos_DeathSkirmish.
				return SoundHookID.Invalid;
				
			case UnitSoundType.Move:
				return SoundHookID.Unit_Ravos_Move;				
				
			case UnitSoundType.Retreat:
				return SoundHookID.Unit_Ravos_Retreat;
				
			case UnitSoundType.Damage:
				return SoundHookID.Unit_Ravos_TakeDamage;
		}
		
		return SoundHookID.Invalid;
	}
	
	private static SoundHookID ViperLegionSounds(UnitSoundType soundType)
	{
		switch(soundType)
		{		
			case UnitSoundType.Attack:
				return SoundHookID.Unit_ViperLegion_Attack;
				
			case UnitSoundType.Select:
				return SoundHookID.Unit_ViperLegion_Select_Initial;
				
			case UnitSoundType.Confirm:
				return SoundHookID.Unit_ViperLegion_Select_Confirm;
				
			case UnitSoundType.Death:
				return SoundHookID.Unit_ViperLegion_Death;
				
			case UnitSoundType.Move:
				return SoundHookID.Unit_ViperLegion_Move;				
				
			case UnitSoundType.Retreat:
				return SoundHookID.Unit_ViperLegion_Retreat;
		}
		
		return SoundHookID.Invalid;
	}
	
	/// <summary>
	/// Maps five types: Select, Confirm, Attack, Death and Move. Retreat, Damage and AttackRanged
	/// resolve to Invalid.
	/// </summary>
	private static SoundHookID BanditSounds(UnitSoundType soundType)
	{
		switch(soundType)
		{		
			case UnitSoundType.Select:
				return SoundHookID.Unit_Bandit_Select_Initial;
				
			case UnitSoundType.Confirm:
				return SoundHookID.Unit_Bandit_Select_Confirm;
				
			case UnitSoundType.Attack:
				return SoundHookID.Unit_Bandit_Attack;
				
			case UnitSoundType.Death:
				return SoundHookID.Unit_Bandit_Death;
				
			case UnitSoundType.Move:
				return SoundHookID.Unit_Bandit_Move;				
		}
		
		return SoundHookID.Invalid;	
	}
	
	/// <summary>
	/// Maps the same five types as BanditSounds, with crossbowman-specific hooks. AttackRanged is
	/// not mapped, so only Attack gives an attack sound.
	/// </summary>
	private static SoundHookID BanditCrossbowmanSounds(UnitSoundType soundType)
	{
		switch(soundType)
		{		
			case UnitSoundType.Select:
				return SoundHookID.Unit_BanditCrossbowman_Select_Initial;
				
			case UnitSoundType.Confirm:
				return SoundHookID.Unit_BanditCrossbowman_Select_Confirm;
				
			case UnitSoundType.Attack:
				return SoundHookID.Unit_BanditCrossbowman_Attack;
				
			case UnitSoundType.Death:
				return SoundHookID.Unit_BanditCrossbowman_Death;
				
			case UnitSoundType.Move:
				return SoundHookID.Unit_BanditCrossbowman_Move;				
		}
		
		return SoundHookID.Invalid;	
	}

	/// <summary>
	/// Maps six types: the bandit five plus Damage, whose hook ends in _Damage. Retreat stays
	/// Invalid.
	/// </summary>
	private static SoundHookID BanditKingSounds(UnitSoundType soundType)
	{
		switch(soundType)
		{		
			case UnitSoundType.Select:
				return SoundHookID.Unit_BanditKing_Select_Initial;

			case UnitSoundType.Confirm:
				return SoundHookID.Unit_BanditKing_Select_Confirm;

			case UnitSoundType.Attack:
				return SoundHookID.Unit_BanditKing_Attack;

			case UnitSoundType.Damage:
				return SoundHookID.Unit_BanditKing_Damage;

			case UnitSoundType.Death:
				return SoundHookID.Unit_BanditKing_Death;

			case UnitSoundType.Move:
				return SoundHookID.Unit_BanditKing_Move;				
		}
		
		return SoundHookID.Invalid;	
	}
	
	/// <summary>
	/// Maps seven types, every one except AttackRanged.
	/// </summary>
	private static SoundHookID BaronSounds(UnitSoundType soundType)
	{
		switch(soundType)
		{		
			case UnitSoundType.Attack:
				return SoundHookID.Unit_Baron_Attack;
				
			case UnitSoundType.Select:
				return SoundHookID.Unit_Baron_Select_Initial;
				
			case UnitSoundType.Confirm:
				return SoundHookID.Unit_Baron_Select_Confirm;
				
			case UnitSoundType.Death:
				return SoundHookID.Unit_Baron_Death;
				
			case UnitSoundType.Damage:
				return SoundHookID.Unit_Baron_TakeDamage;
				
			case UnitSoundType.Move:
				return SoundHookID.Unit_Baron_Move;				
				
			case UnitSoundType.Retreat:
				return SoundHookID.Unit_Baron_Retreat;
		}
		
		return SoundHookID.Invalid;	
	}

	#region Non-combatant Unit Sounds

	/// <summary>
	/// Only Damage, Death and Move are mapped. A caravan therefore has no Select or Confirm hook,
	/// and its HookUnitSelect and HookUnitConfirm are Invalid.
	/// </summary>
	private static SoundHookID CaravanSounds(UnitSoundType soundType)
	{	
		switch(soundType)
		{
			case UnitSoundType.Damage:
				return SoundHookID.Unit_Caravan_TakeDamage;
				
			case UnitSoundType.Death:
				return SoundHookID.Unit_Caravan_Death;
				
			case UnitSoundType.Move:
				return SoundHookID.Unit_Caravan_Move;
		}
		
		return SoundHookID.Invalid;
	}
	
	/// <summary>
	/// Maps Select, Death and Move only; unlike the peasant there is no Confirm hook. PigSounds
	/// below maps the same three types.
	/// </summary>
	private static SoundHookID SheepSounds(UnitSoundType soundType)
	{
		switch(soundType)
		{		
			case UnitSoundType.Select:
				return SoundHookID.Unit_Sheep_Select_Initial;
				
			case UnitSoundType.Death:
				return SoundHookID.Unit_Sheep_Death;
				
			case UnitSoundType.Move:
				return SoundHookID.Unit_Sheep_Move;
		}
		
		return SoundHookID.Invalid;	
	}

	private static SoundHookID PigSounds(UnitSoundType soundType)
	{
		switch(soundType)
		{		
			case UnitSoundType.Select:
				return SoundHookID.Unit_Pig_Select_Initial;
				
			case UnitSoundType.Death:
				return SoundHookID.Unit_Pig_Death;
				
			case UnitSoundType.Move:
				return SoundHookID.Unit_Pig_Move;
		}
		
		return SoundHookID.Invalid;	
	}
	
	/// <summary>
	/// Maps four types: Select, Confirm, Death and Move, with no combat or Retreat sounds.
	/// </summary>
	private static SoundHookID PeasantSounds(UnitSoundType soundType)
	{
		switch(soundType)
		{		
			case UnitSoundType.Select:
				return SoundHookID.Unit_Peasant_Select_Initial;
				
			case UnitSoundType.Confirm:
				return SoundHookID.Unit_Peasant_Select_Confirm;
				
			case UnitSoundType.Death:
				return SoundHookID.Unit_Peasant_Death;
				
			case UnitSoundType.Move:
				return SoundHookID.Unit_Peasant_Move;
		}
		
		return SoundHookID.Invalid;	
	}
	
	#endregion

    /// <summary>
    /// The only per-unit method that maps all eight UnitSoundType values. When UnitData is present,
    /// no hook field of a BloodSister unit is Invalid after Awake.
    /// </summary>
    private static SoundHookID BloodSisterSounds(UnitSoundType soundType)
	{
		switch(soundType)
		{		
			case UnitSoundType.Attack:
				return SoundHookID.Unit_BloodSister_Attack;
				
			case UnitSoundType.AttackRanged:
				return SoundHookID.Unit_BloodSister_AttackRanged;
				
			case UnitSoundType.Select:
				return SoundHookID.Unit_BloodSister_Select_Initial;
				
			case UnitSoundType.Confirm:
				return SoundHookID.Unit_BloodSister_Select_Confirm;
				
			case UnitSoundType.Death:
				return SoundHookID.Unit_BloodSister_Death;
				
			case UnitSoundType.Damage:
				return SoundHookID.Unit_BloodSister_TakeDamage;
				
			case UnitSoundType.Move:
				return SoundHookID.Unit_BloodSister_Move;				
				
			case UnitSoundType.Retreat:
				return SoundHookID.Unit_BloodSister_Retreat;
		}
		
		return SoundHookID.Invalid;	
	}
	
	/// <summary>
	/// Maps seven types: it includes AttackRanged but not Damage.
	/// </summary>
	private static SoundHookID GrotesqueSounds(UnitSoundType soundType)
	{
		switch(soundType)
		{		
			case UnitSoundType.Attack:
				return SoundHookID.Unit_Grotesque_Attack;
				
			case UnitSoundType.AttackRanged:
				return SoundHookID.Unit_Grotesque_AttackRanged;
				
			case UnitSoundType.Select:
				return SoundHookID.Unit_Grotesque_Select_Initial;
				
			case UnitSoundType.Confirm:
				return SoundHookID.Unit_Grotesque_Select_Confirm;
				
			case UnitSoundType.Death:
				return SoundHookID.Unit_Grotesque_Death;
				
			case UnitSoundType.Move:
				return SoundHookID.Unit_Grotesque_Move;				
				
			case UnitSoundType.Retreat:
				return SoundHookID.Unit_Grotesque_Retreat;
		}
		
		return SoundHookID.Invalid;	
	}
	
	/// <summary>
	/// Maps seven types: it includes Damage, with a hook ending in _Damage, but not AttackRanged.
	/// </summary>
	private static SoundHookID DoomBringerSounds(UnitSoundType soundType)
	{
		switch(soundType)
		{		
			case UnitSoundType.Attack:
				return SoundHookID.Unit_DoomBringer_Attack;
				
			case UnitSoundType.Select:
				return SoundHookID.Unit_DoomBringer_Select_Initial;
				
			case UnitSoundType.Confirm:
				return SoundHookID.Unit_DoomBringer_Select_Confirm;
				
			case UnitSoundType.Death:
				return SoundHookID.Unit_DoomBringer_Death;
				
			case UnitSoundType.Damage:
				return SoundHookID.Unit_DoomBringer_Damage;
				
			case UnitSoundType.Move:
				return SoundHookID.Unit_DoomBringer_Move;				
				
			case UnitSoundType.Retreat:
				return SoundHookID.Unit_DoomBringer_Retreat;
		}
		
		return SoundHookID.Invalid;	
	}

	/// <summary>
	/// Maps the six-type set shared with CitadelGuardSounds; IronBoundSounds below does the same.
	/// </summary>
	private static SoundHookID GreyhavenBattlemageSounds(UnitSoundType soundType)
	{
		switch(soundType)
		{		
			case UnitSoundType.Attack:
				return SoundHookID.Unit_GreyhavenBattlemage_Attack;
				
			case UnitSoundType.Select:
				return SoundHookID.Unit_GreyhavenBattlemage_Select_Initial;
				
			case UnitSoundType.Confirm:
				return SoundHookID.Unit_GreyhavenBattlemage_Select_Confirm;
				
			case UnitSoundType.Death:
				return SoundHookID.Unit_GreyhavenBattlemage_Death;
				
			case UnitSoundType.Move:
				return SoundHookID.Unit_GreyhavenBattlemage_Move;				
				
			case UnitSoundType.Retreat:
				return SoundHookID.Unit_GreyhavenBattlemage_Retreat;
		}
		
		return SoundHookID.Invalid;	
	}

	private static SoundHookID IronBoundSounds(UnitSoundType soundType)
	{
		switch(soundType)
		{		
			case UnitSoundType.Attack:
				return SoundHookID.Unit_IronBound_Attack;
				
			case UnitSoundType.Select:
				return SoundHookID.Unit_IronBound_Select_Initial;
				
			case UnitSoundType.Confirm:
				return SoundHookID.Unit_IronBound_Select_Confirm;
				
			case UnitSoundType.Death:
				return SoundHookID.Unit_IronBound_Death;
				
			case UnitSoundType.Move:
				return SoundHookID.Unit_IronBound_Move;				
				
			case UnitSoundType.Retreat:
				return SoundHookID.Unit_IronBound_Retreat;
		}
		
		return SoundHookID.Invalid;	
	}
}

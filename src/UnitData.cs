/*
 * Holds one unit's stats, owner, hit points and keyword flags, plus static lookups keyed by
 * UnitType for names, icon paths, faction, cost, abilities and hero or single status. Awake builds
 * the localized name and keyword text from the UnitID and Keywords present at that moment, so
 * later changes to either are not reflected in NameLocalized and only reach KeywordString while
 * its cache is still null. ModifyHP keeps CurrentHP inside 0..MaxHP and IsDead reads it. Serialize
 * writes only UnitID, CurrentHP and PlayerID, the three fields marked SerializedData.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Linq;
using UnityEngine;

public class UnitData : MonoBehaviour
{
    private const int kWeakHPValue = 1;

    /// <summary>
    /// Each keyword owns one bit, so a unit can carry several at once; the trailing comments give
    /// each bit's value in hex.
    /// </summary>
    [Flags]
    public enum UnitKeyword
    {
        Foot	    = 1 << 0,   //001
        Knight	    = 1 << 1,   //002
        Infantry	= 1 << 2,   //004
        Melee	    = 1 << 3,   //008
        Archer	    = 1 << 4,   //010
        Ranged	    = 1 << 5,   //020
        Cavalry	    = 1 << 6,   //040
        Elite	    = 1 << 7,   //080
        Legend	    = 1 << 8,   //100
        Creature	= 1 << 9,   //200
        Caster	    = 1 << 10,  //400
    }
    
    /// <summary>
    /// Values are grouped by faction in blocks of hundreds: Daqan from 100, Uthuk from 200, Bandit
    /// from 300. Members without an explicit value continue by one from the member before, so
    /// Daqan_YeomanArcher is 101 and Bandit_King is 302. GetFactionFromUnitType compares against
    /// these block starts, so a new type must sit inside its faction's block.
    /// </summary>
    public enum UnitType
    {
        Invalid = -1,

        // Daqan Units
        Daqan_CitadelGuard      = 100,
        Daqan_YeomanArcher,
        Daqan_RiverwatchRider,
        Daqan_RuneGolem,
        Daqan_Roc,
        Daqan_Caravan,
        Daqan_Livestock_Sheep,
        Daqan_Livestock_Pig,
        Daqan_Refugee,
        Daqan_Baron,
        Daqan_Peasant,

        AnimOnly_Peasant_1,
        AnimOnly_Peasant_2,
        AnimOnly_Peasant_3,

        Daqan_KelleranCavalry,
        Daqan_Ironbound,
        Daqan_GreyhavenBattlemage,
        
        // Uthuk Units
        Uthuk_BloodHarvester    = 200,
        Uthuk_ViperLegion,
        Uthuk_Fleshripper,
        Uthuk_Obscene,
        Uthuk_ChaosLord,
        Uthuk_BloodSister,
        Uthuk_Ravos,
        Uthuk_DoomBringer,
        Uthuk_Grotesque,

        // Bandit Units
        Bandit_Swordsman        = 300,
        Bandit_Crossbowman,

        // Boss Units
        Bandit_King,
    }

    [SerializedData]
    public UnitType         UnitID;

    [SerializedData]
    public int              CurrentHP;

    [SerializedData]
    public int              PlayerID;

    /// <summary>
    /// Set only by OnLocalize during Awake; NameLocalized returns null if read before then.
    /// </summary>
    private string          _unitName;
    public string           NameLocalized { get { return _unitName; } }

    public int              AttackRadius;
    public int              MoveRadius;
    public int              MaxHP;

    public int              CombatValue;
    public bool             IsRanged;
    public bool             WasActivated;
    public bool             IsOrderable;
    public bool             IsNPC;

    public float            AttackAnimationDuration;
    public float            DeathAnimationDuration;
    public float            HeroicAnimationDuration;

    [BitMask(typeof(UnitKeyword))]
    public UnitKeyword      Keywords;
    /// <summary>
    /// Cache for KeywordString; filled in Awake and otherwise built on first read.
    /// </summary>
    private string          _keywordLocalized;

    public bool IsDead
    {
        // Zero counts as dead; ModifyHP never lets CurrentHP fall below 0, so at most it reaches
        // exactly 0.
        get { return CurrentHP <= 0; }
    }

    public string KeywordString
    {
        get
        {
            // An empty keyword set caches an empty string, which is not null, so it is built only
            // once.
            if (_keywordLocalized == null)
            {
                _keywordLocalized = GetKeywordString();
            }

            return _keywordLocalized;
        }
    }

    public bool IsSingleUnit
    {
        get
        {
            return IsSingleUnitData(UnitID);
        }
    }

    private void Awake()
    {
        OnLocalize();
    }

	public bool HasKeyword(UnitKeyword keyword)
    {
        // True when any bit of the argument is set on the unit: passing Foot | Cavalry matches a
        // unit with either, and passing 0 always returns false.
        return ((Keywords & keyword) != 0);
    }

    public void ModifyHP(int deltaHP)
    {
	    int modifiedHP = CurrentHP + deltaHP;
        // Clamps the sum into 0..MaxHP. With CurrentHP 3 and MaxHP 4, a delta of -5 gives -2 and
        // stores 0, so IsDead becomes true; a delta of +3 gives 6 and stores 4.
        CurrentHP = Mathf.Clamp(modifiedHP, 0, MaxHP);
    }

    public static string GetLocalizedName(UnitType unitType)
    {
        // The key is the enum name plus a suffix, so Daqan_Roc looks up "Daqan_Roc_Name".
        return Localization.Get(string.Format("{0}_Name", unitType));
    }

    public float GetAnimationWaitDuration(UnitSingleAnimController.UnitAnimationState animation)
    {
        switch (animation)
        {
            case UnitSingleAnimController.UnitAnimationState.Attack:
                {
                    // A ranged attack returns -1 instead of a duration; any state other than
                    // Attack, Death or Heroic returns 0.
                    if (IsRanged)
                    {
                        return -1f;
                    }

                    return AttackAnimationDuration;
                }

            case UnitSingleAnimController.UnitAnimationState.Death:
            {
                return DeathAnimationDuration;
            }

            case UnitSingleAnimController.UnitAnimationState.Heroic:
            {
                return HeroicAnimationDuration;
            }
        }

        return 0.0f;
    }

    public XElement Serialize()
    {
        // Only these three fields are written; the other stats come from the unit's own component
        // values, not from this element.
        XElement retElem = new XElement("UnitData",
            new XElement("UnitID", UnitID),
            new XElement("CurrentHP", CurrentHP),
            new XElement("PlayerID", PlayerID));

        return retElem;
    }

    private string GetKeywordString()
    {
        StringBuilder unitKeywords = new StringBuilder();
        bool firstEntry = true;

        // Enum.GetValues lists keywords in ascending bit order, so the text order is fixed
        // regardless of how the flags were combined. For Foot | Melee the result is the localized
        // "Keyword_Foot", then "-", then the localized "Keyword_Melee".
        foreach (UnitKeyword curType in Enum.GetValues(typeof(UnitKeyword)))
        {
            if (HasKeyword(curType))
            {
                if (firstEntry)
                {
                    unitKeywords.Append(ConvertKeywordIntoLocalizedString(curType));
                    firstEntry = false;
                }
                else
                {
                    unitKeywords.Append("-");
                    unitKeywords.Append(ConvertKeywordIntoLocalizedString(curType));
                }
            }
        }

        return unitKeywords.ToString();
    }

    private string ConvertKeywordIntoLocalizedString(UnitKeyword unitKeyword)
    {
        // Key is "Keyword_" plus the enum name, for example "Keyword_Cavalry".
        return Localization.Get("Keyword_" + unitKeyword);
    }

    public static string GetCircleIconResourceForUnitType(UnitType unitID)
    {
        // For Daqan_Roc this gives "Units/Icons/Circle/Daqan_Roc_circle"; UnitManager prefixes it
        // with "Textures/" when loading.
        return string.Format("Units/Icons/Circle/{0}_circle", GetResourceForUnitType(unitID));
    }

    public static string GetTacticalIconResourcePathForUnitType(UnitType unitID)
    {
        return "Units/TacticalIcons/" + GetResourceForUnitType(unitID);
    }

    /// <summary>
    /// Resource names are the enum names themselves, so renaming a UnitType member also changes
    /// every path built from it.
    /// </summary>
    public static string GetResourceForUnitType(UnitType unitID)
    {
        return unitID.ToString();
    }

    /// <summary>
    /// Compares the numeric enum values against the first value of the next faction block: below
    /// 200 is Daqan, below 300 is Uthuk, and everything from 300 up, Bandit_King included, is
    /// Bandit.
    /// </summary>
    public static Faction GetFactionFromUnitType(UnitType type)
    {
        if (type < UnitType.Uthuk_BloodHarvester)
        {
            return Faction.Daqan;
        }

        if (type < UnitType.Bandit_Swordsman)
        {
            return Faction.Uthuk;
        }

        return Faction.Bandit;
    }

    public static int GetDefaultCostForUnitType(UnitType type)
    {
        // Types without a case, such as Daqan_Caravan or Daqan_Peasant, fall to the default
        // branch, which logs and returns 100.
        switch (type)
        {

            case UnitType.Daqan_CitadelGuard:
            case UnitType.Daqan_YeomanArcher:
            case UnitType.Uthuk_BloodHarvester:
            case UnitType.Uthuk_ViperLegion:
            case UnitType.Bandit_Swordsman:
            case UnitType.Bandit_Crossbowman:
                {
                    return 4;
                }

            case UnitType.Daqan_GreyhavenBattlemage:
                {
                    return 5;
                }

            case UnitType.Daqan_RiverwatchRider:
            case UnitType.Daqan_RuneGolem:
            case UnitType.Daqan_Ironbound:
            case UnitType.Uthuk_Fleshripper:
            case UnitType.Uthuk_Obscene:
		    case UnitType.Uthuk_Grotesque:
		    {
			    return 6;
            }
            
            case UnitType.Daqan_Roc:
            case UnitType.Daqan_KelleranCavalry:
            case UnitType.Uthuk_ChaosLord:
            case UnitType.Uthuk_DoomBringer:
            {
                return 8;
            }

            case UnitType.Bandit_King:
            {
                return 10;
            }

            case UnitType.Daqan_Baron:
            {
                return 12;
            }

            case UnitType.Uthuk_Ravos:
            {
                return 16;
            }

            case UnitType.Uthuk_BloodSister:
            {
                return 18;
            }

            default:
            {
                DebugBehaviour.Log("Unable to determine cost for unit type: " + type);
                return 100;
            }
        }
    }

    public static UnitType UnitTypeParseString(string unitString)
    {
        UnitType parsedEnum = UnitType.Invalid;

        try
        {
            // The third argument makes the match case-insensitive, so "daqan_roc" parses to
            // Daqan_Roc; any exception is logged as a warning and Invalid is returned.
            parsedEnum = (UnitType)Enum.Parse(typeof(UnitType), unitString, true);
        }
        catch (Exception ex)
        {
            DebugBehaviour.LogWarning("Unable to convert string: " + unitString + " into unit type Exception: " + ex);
        }

        return parsedEnum;
    }

    public static string[] GetAbilitiesForUnit(UnitType unitTypeID)
    {
        // Entries come in title/description pairs, so even indices are titles and odd ones their
        // descriptions. Only the five listed types add entries; every other type gets an empty
        // array.
        List<string> abilitiesList = new List<string>();

        switch (unitTypeID)
        {
            case UnitType.Daqan_CitadelGuard:
            {
                // The number fills the {0} placeholder in the localized text.
                abilitiesList.Add(string.Format(Localization.Get("Ability_Pursue_Title"), 1));
                abilitiesList.Add(string.Format(Localization.Get("Ability_Pursue_Description"), 1));

                abilitiesList.Add(Localization.Get("Ability_SuperiorTactics_Title"));
                abilitiesList.Add(Localization.Get("Ability_SuperiorTactics_Description"));

                break;
            }
            
            case UnitType.Daqan_RiverwatchRider:
            {
                abilitiesList.Add(Localization.Get("Ability_Vigilant_Title"));
                abilitiesList.Add(Localization.Get("Ability_Vigilant_Description"));

                abilitiesList.Add(Localization.Get("Ability_Flanking_Title"));
                abilitiesList.Add(Localization.Get("Ability_Flanking_Description"));

                break;
            }

            case UnitType.Daqan_Roc:
            {
                abilitiesList.Add(string.Format(Localization.Get("Ability_Mobility_Title"), 2));
                abilitiesList.Add(string.Format(Localization.Get("Ability_Mobility_Description"), 2));

                abilitiesList.Add(Localization.Get("Ability_Flying_Title"));
                abilitiesList.Add(Localization.Get("Ability_Flying_Description"));

                break;
            }

            case UnitType.Daqan_RuneGolem:
            {
                abilitiesList.Add(string.Format(Localization.Get("Ability_Immovable_Title"), 1));
                abilitiesList.Add(string.Format(Localization.Get("Ability_Immovable_Description"), 1));

                abilitiesList.Add(Localization.Get("Ability_StunningBlow_Title"));
                abilitiesList.Add(Localization.Get("Ability_StunningBlow_Description"));

                break;
            }

            case UnitType.Daqan_YeomanArcher:
            {
                abilitiesList.Add(Localization.Get("Ability_DoubleShot_Title"));
                abilitiesList.Add(Localization.Get("Ability_DoubleShot_Text"));

                break;
            }
        }

        return abilitiesList.ToArray();
    }

    private static bool IsSingleUnitData(UnitType unitType)
    {
        // Six types count as single units; every other type returns false.
        switch (unitType)
        {
            case UnitType.Uthuk_ChaosLord:
            case UnitType.Uthuk_BloodSister:
            case UnitType.Uthuk_DoomBringer:
            case UnitType.Daqan_Roc:
            case UnitType.Daqan_Caravan:
            case UnitType.Bandit_King:
            {
                return true;
            }
        }

        return false;
    }

    private void OnLocalize()
    {
        // Rebuilds both cached strings unconditionally, overwriting any value KeywordString cached
        // earlier.
        _unitName = GetLocalizedName(UnitID);
        _keywordLocalized = GetKeywordString();
    }

    public static bool IsHeroUnit(UnitType type)
    {
        // Four types count as heroes; Bandit_King is also a single unit, and so is
        // Uthuk_BloodSister.
        switch (type)
        {
            case UnitType.Uthuk_BloodSister:
            case UnitType.Uthuk_Ravos:
            case UnitType.Daqan_Baron:
            case UnitType.Bandit_King:
            return true;
        }

        return false;
    }
}

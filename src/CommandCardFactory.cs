/*
 * Maps command card types to the components that implement them, and maps unit types to their
 * special card types. CreateCommandCardForType builds a fresh GameObject, attaches the matching
 * card component and initializes it with the requested type. Any type not named gets a
 * CommandCardStandard. GetCommandCardTypeForUnit returns INVALID for units without a special card.
 */
using UnityEngine;

public static class CommandCardFactory
{
	public static CommandCardBase CreateCommandCardForType(CommandCardType newTypeID)
	{
		// Each call makes a new GameObject, and the returned card lives on it alone.
		GameObject allocatedCommandCard = new GameObject();
		CommandCardBase retval = null;

		switch(newTypeID)
		{
			case CommandCardType.CC_Forfeit: retval = allocatedCommandCard.AddComponent<CommandCardForfeit>(); break;
			case CommandCardType.CC_BattleMarch: retval = allocatedCommandCard.AddComponent<CommandCardBattleMarch>(); break;
			case CommandCardType.CC_ClashOfSteel: retval = allocatedCommandCard.AddComponent<CommandCardClashOfSteel>(); break;

			case CommandCardType.CC_Onslaught: retval = allocatedCommandCard.AddComponent<CommandCardOnslaught>(); break;
			case CommandCardType.CC_DarkenTheSkies: retval = allocatedCommandCard.AddComponent<CommandCardDarkenTheSkies>(); break;
            case CommandCardType.CC_MountedCharge: retval = allocatedCommandCard.AddComponent<CommandCardMountedCharge>(); break;
			case CommandCardType.CC_DesperatePloy: retval = allocatedCommandCard.AddComponent<CommandCardDesperatePloy>(); break;
			case CommandCardType.CC_Battlelore: retval = allocatedCommandCard.AddComponent<CommandCardBattlelore>(); break;
            case CommandCardType.CC_CrushingBlow: retval = allocatedCommandCard.AddComponent<CommandCardCrushingBlow>(); break;
			case CommandCardType.CC_TakeToTheSkies: retval = allocatedCommandCard.AddComponent<CommandCardTakeToTheSkies>(); break;
			case CommandCardType.CC_Scout: retval = allocatedCommandCard.AddComponent<CommandCardScout>(); break;
			case CommandCardType.CC_Predator: retval = allocatedCommandCard.AddComponent<CommandCardPredator>(); break;
			case CommandCardType.CC_Cannibalize: retval = allocatedCommandCard.AddComponent<CommandCardCannibalize>(); break;
			case CommandCardType.CC_LordOfChaos: retval = allocatedCommandCard.AddComponent<CommandCardLordOfChaos>(); break;
			
			// Every other type, including the lane-count types that CommandCardStandard.Initialize
			// handles, becomes a standard card.
			default: retval = allocatedCommandCard.AddComponent<CommandCardStandard>(); break;
		}
		
		// Initialize runs after AddComponent so the card learns its type; the standard card
		// derives its lane counts from that type.
		retval.Initialize(newTypeID);
		
		return retval;
	}

    public static CommandCardType GetCommandCardTypeForUnit(UnitData.UnitType unitType)
    {
        switch (unitType)
        {
            // Unit types grouped under one return share a single card type.
            case UnitData.UnitType.Daqan_CitadelGuard: 
            case UnitData.UnitType.Uthuk_BloodHarvester:
            case UnitData.UnitType.Bandit_Swordsman:
                return CommandCardType.CC_Onslaught;
            
            case UnitData.UnitType.Daqan_YeomanArcher:
            case UnitData.UnitType.Uthuk_ViperLegion:
            case UnitData.UnitType.Bandit_Crossbowman:
                return CommandCardType.CC_DarkenTheSkies;

            case UnitData.UnitType.Daqan_RiverwatchRider:
            // Kelleran cavalry shares the Riverwatch rider's card.
            case UnitData.UnitType.Daqan_KelleranCavalry: 
                return CommandCardType.CC_MountedCharge;

            case UnitData.UnitType.Daqan_RuneGolem: 
                return CommandCardType.CC_CrushingBlow;

            case UnitData.UnitType.Daqan_Roc: 
                return CommandCardType.CC_TakeToTheSkies;

            case UnitData.UnitType.Uthuk_Fleshripper: 
                return CommandCardType.CC_Predator;

            case UnitData.UnitType.Uthuk_Obscene: 
                return CommandCardType.CC_Cannibalize;

            case UnitData.UnitType.Uthuk_ChaosLord: 
                return CommandCardType.CC_LordOfChaos;

            // Units without a listed special card, Daqan_Peasant for example, get INVALID.
            default: 
                return CommandCardType.INVALID;
        }
    }
}

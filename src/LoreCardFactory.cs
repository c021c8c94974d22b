/*
 * Turns lore card IDs into new card objects and builds the starting card list for each faction.
 * Every call constructs new instances, so no two players or decks share a card object or its
 * per-play state. The Daqan and Uthuk builders each add twelve cards and the Bandit builder adds
 * five, one of each type. For every card type in these lists, the ID switch has a case that
 * creates the same class.
 */
using System.Collections.Generic;

public class LoreCardFactory
{
    /// <summary>
    /// Returns a new instance on every call. An ID with no case logs a warning and returns null, so
    /// callers building lists from IDs can end up with null entries.
    /// </summary>
    public static LoreCardBase CreateCardFromTypeID( LoreCardID typeID )
    {
        switch (typeID)
        {
            case LoreCardID.Daqan_Assault:
				return new LoreCardAssault();
            case LoreCardID.Daqan_BattleCry:
                return new LoreCardBattleCry();
            case LoreCardID.Daqan_Plunder:
                return new LoreCardPlunder();
            case LoreCardID.Daqan_Portal:
                return new LoreCardPortal();
            case LoreCardID.Daqan_RuneBlade:
				return new LoreCardRuneBlade();
            case LoreCardID.Daqan_TakeAim:
				return new LoreCardTakeAim();
            case LoreCardID.Daqan_EnchantedArrows:
                return new LoreCardEnchantedArrows();
            case LoreCardID.Daqan_StalwartDefenders:
                return new LoreCardStalwartDefenders();
            case LoreCardID.Daqan_ValorAndVengeance:
                return new LoreCardValorAndVengeance();
            case LoreCardID.Daqan_Overrun:
                return new LoreCardOverrun();
            case LoreCardID.Daqan_WallOfSteel:
                return new LoreCardWallOfSteel();
            case LoreCardID.Daqan_RunicBarrier:
                return new LoreCardRunicBarrier();
            case LoreCardID.Uthuk_Pillage:
                return new LoreCardPillage();
            case LoreCardID.Uthuk_DeathAdder:
                return new LoreCardDeathAdder();
            case LoreCardID.Uthuk_Unrelenting:
                return new LoreCardUnrelenting();
            case LoreCardID.Uthuk_Encircle:
                return new LoreCardEncircle();
            case LoreCardID.Uthuk_BloodHunt:
                return new LoreCardBloodHunt();
            case LoreCardID.Uthuk_FuryOfYllan:
                return new LoreCardFuryOfYllan();
            case LoreCardID.Uthuk_DarkPact:
                return new LoreCardDarkPact();
            case LoreCardID.Uthuk_BloodSacrifice:
                return new LoreCardBloodSacrifice();
            case LoreCardID.Uthuk_SummonSwarm:
                return new LoreCardSummonSwarm();
            case LoreCardID.Uthuk_Unstoppable:
                return new LoreCardUnstoppable();
            case LoreCardID.Uthuk_BoneSpurs:
                return new LoreCardBoneSpurs();
            case LoreCardID.Uthuk_ChaosOfBattle:
                return new LoreCardChaosOfBattle();
            case LoreCardID.Bandits_CunningGambit:
                return new LoreCardCunningGambit();
            case LoreCardID.Bandits_CleverRuse:
                return new LoreCardCleverRuse();
            case LoreCardID.Bandits_Raid:
                return new LoreCardRaid();
            case LoreCardID.Bandits_Ransack:
                return new LoreCardRansack();
            case LoreCardID.Bandits_ShadowBolts:
                return new LoreCardShadowBolts();
            default:
                DebugBehaviour.LogWarning("LoreCardFactory: Can not create lore card for type " + typeID);
                return null;
        }
    }

    /// <summary>
    /// A new list and new cards on each call, so removing cards from the result while filtering a
    /// deck leaves later calls unaffected.
    /// </summary>
    public static List<LoreCardBase> CreateDaqanLoreDeck()
    {
        List<LoreCardBase> loreCards = new List<LoreCardBase>();
        loreCards.Add(new LoreCardAssault());
        loreCards.Add(new LoreCardBattleCry());
        loreCards.Add(new LoreCardPlunder());
        loreCards.Add(new LoreCardPortal());
        loreCards.Add(new LoreCardRuneBlade());
        loreCards.Add(new LoreCardTakeAim());
        loreCards.Add(new LoreCardEnchantedArrows());
        loreCards.Add(new LoreCardStalwartDefenders());
        loreCards.Add(new LoreCardValorAndVengeance());
        loreCards.Add(new LoreCardOverrun());
        loreCards.Add(new LoreCardWallOfSteel());
        loreCards.Add(new LoreCardRunicBarrier());

        return loreCards;
    }

    /// <summary>
    /// Five cards, one of each Bandit type.
    /// </summary>
    public static List<LoreCardBase> CreateBanditLoreDeck()
    {
        List<LoreCardBase> loreCards = new List<LoreCardBase>();
        loreCards.Add(new LoreCardCunningGambit());
        loreCards.Add(new LoreCardCleverRuse());
        loreCards.Add(new LoreCardRaid());
        loreCards.Add(new LoreCardRansack());
        loreCards.Add(new LoreCardShadowBolts());
        return loreCards;
    }

    /// <summary>
    /// Twelve cards, one of each Uthuk type.
    /// </summary>
    public static List<LoreCardBase> CreateUthukLoreDeck()
    {
        List<LoreCardBase> loreCards = new List<LoreCardBase>();
        loreCards.Add(new LoreCardPillage());
        loreCards.Add(new LoreCardDeathAdder());
        loreCards.Add(new LoreCardUnrelenting());
        loreCards.Add(new LoreCardEncircle());
        loreCards.Add(new LoreCardBloodHunt());
        loreCards.Add(new LoreCardFuryOfYllan());
        loreCards.Add(new LoreCardDarkPact());
        loreCards.Add(new LoreCardBloodSacrifice());
        loreCards.Add(new LoreCardSummonSwarm());
        loreCards.Add(new LoreCardUnstoppable());
        loreCards.Add(new LoreCardBoneSpurs());
        loreCards.Add(new LoreCardChaosOfBattle());

        return loreCards;
    }
}

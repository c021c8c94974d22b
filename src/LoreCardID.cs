/// <summary>
/// Identifies each lore card within a faction band: Daqan cards are 100 to 111, Uthuk cards 200 to
/// 211 and Bandits cards 300 to 304, with INVALID at 0, so the hundreds digit is one more than the
/// matching Faction value and the rest is the card's place in that faction.
/// </summary>
public enum LoreCardID
{
    INVALID,

    // The Deep
    Daqan_StalwartDefenders = 100,
    Daqan_WallOfSteel = 101,
    Daqan_BattleCry = 102,
    Daqan_RuneBlade = 103,
    Daqan_Portal = 104,
    Daqan_TakeAim = 105,
    Daqan_Assault = 106,
    Daqan_Plunder = 107,
    Daqan_RunicBarrier = 108,
    Daqan_EnchantedArrows = 109,
    Daqan_ValorAndVengeance = 110,
    Daqan_Overrun = 111,

    // Uthuk Y'llan
    Uthuk_Pillage = 200,
    Uthuk_DeathAdder = 201,
    Uthuk_BloodSacrifice = 202,
    Uthuk_Unstoppable = 203,
    Uthuk_Unrelenting = 204,
    Uthuk_Encircle = 205,
    Uthuk_SummonSwarm = 206,
    Uthuk_BloodHunt = 207,
    Uthuk_FuryOfYllan = 208,
    Uthuk_BoneSpurs = 209,
    Uthuk_ChaosOfBattle = 210,
    Uthuk_DarkPact = 211,

    // Bandits
    Bandits_CunningGambit = 300,
    Bandits_CleverRuse = 301,
    Bandits_Raid = 302,
    Bandits_Ransack = 303,
    Bandits_ShadowBolts = 304,
}

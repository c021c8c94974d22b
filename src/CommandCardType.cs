/// <summary>
/// Lists card kinds in numbered bands: INVALID is 0, generic cards 1 to 11, special cards 101 to
/// 113, Forfeit and Scout 201 and 202, each band closed by an END marker.
/// </summary>
public enum CommandCardType
{
    INVALID,

    // Generic / Standard cards
    CC_002,
    CC_003,
    CC_012,
    CC_020,
    CC_030,
    CC_111,
    CC_121,
    CC_200,
    CC_202,
    CC_210,
    CC_300,

    STD_END = 100,

    // Special Cards
    CC_Onslaught,
    CC_DarkenTheSkies,
    CC_MountedCharge,
    CC_CrushingBlow,
    CC_TakeToTheSkies,
    CC_Predator,
    CC_Cannibalize,
    CC_LordOfChaos,
    CC_ClashOfSteel,
    CC_BattleMarch,
    CC_CounterAttack,
    CC_DesperatePloy,
    CC_Battlelore,

    SPEC_END = 200,

    CC_Forfeit,
    CC_Scout,

    SCOUT_END=300
}

/// <summary>
/// Kinds of mission reward, with Invalid as the zero default.
/// </summary>
public enum MissionRewardType
{
    Invalid,
    UnitQty,
    LoreBonus,
    UnlockUnit,
    LegendHunter,
    Achievement
}

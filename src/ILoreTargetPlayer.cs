/// <summary>
/// A player-targeting lore effect that can check whether a given player qualifies.
/// </summary>
public interface ILoreTargetPlayer : ILoreTarget<PlayerController>
{
    bool IsPlayerTargetValid(PlayerController player);
}

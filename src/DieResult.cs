// Note that these are in no particular order, just naming order
public enum DieResult
{
    /// <summary>
    /// Invalid is 0, so an unset result reads as Invalid.
    /// </summary>
    Invalid = 0,
    Hit,
    Morale,
    Lore,
    Miss,
    Heroic
}

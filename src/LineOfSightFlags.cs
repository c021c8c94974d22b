using System;

/**
 * Indicates the criteria that should be used for examining line of sight between two hexes.
 * These flags can be combined with an Or operator |  e.g. LineOfSightFlags.Units | LineOfSightFlags.BlockingTerrain
 * Without any flags, it indicates that the Line of Sight isn't blocked in any way.
 */
[Flags]
public enum LineOfSightFlags
{
    /// <summary>
    /// None is 0, so (flags &amp; None) is always zero; compare flags against None directly
    /// instead.
    /// </summary>
    None = 0,
    Units = 1,
    BlockingTerrain = 2,
    
}

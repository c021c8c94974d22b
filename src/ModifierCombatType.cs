using System;

/**
 * Modifiers should use an Or operator to combine whichever enums are appropriate, like
 * ModifierCombatType.Attacker | ModifierCombatType.Defender
 */
[Flags]
public enum ModifierCombatType
{
    /// <summary>
    /// Each member is its own bit, so WhenAttacker | WhenDefender is 6. No member has the value
    /// zero.
    /// </summary>
    Invalid = 1,
    WhenAttacker = 2,
    WhenDefender = 4
}

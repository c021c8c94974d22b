using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Container class for combat logic that computes whether defender can counter the attacker.
/// </summary>
public static class CombatLogic
{
	//Methods

    /// <summary>
    /// Determines if a <see cref="UnitController"/> can counter attack after combat with another <see cref="UnitController"/>.
    /// </summary>
    /// <param name="attacker">The <see cref="UnitController"/> that is attacking.</param>
    /// <param name="defender">The <see cref="UnitController"/> that is defending.</param>
    /// <param name="attackingHex">The <see cref="HexController"/> the attacker stands on.</param>
    /// <param name="defendingHex">The <see cref="HexController"/> the defender stands on.</param>
    /// <returns>Returns True if the defender can attack back, returns False otherwise.</returns>
    public static bool CanDefenderCounterAttack(UnitController attacker, UnitController defender, HexController attackingHex, HexController defendingHex)
    {
        // Missing units or hexes always give no counter attack.
        if (attacker == null || defender == null || attackingHex == null || defendingHex == null)
        {
            return false;
        }

        // An offensive no-counter modifier on the attacker, or a defensive one on the defender,
        // blocks the counter whatever the distance.
        HashSet<ModifierCombatNoCounterAttacks> attackerOffensiveMods = ModifierTargetExtensions.GetModifiers<ModifierCombatNoCounterAttacks>(attacker);
        foreach (ModifierCombatNoCounterAttacks attackerOffMod in attackerOffensiveMods)
        {
            if (attackerOffMod != null && attackerOffMod.IsOffensive() == true)
            {
                return false;
            }
        }

        HashSet<ModifierCombatNoCounterAttacks> defenderDefensiveMods = ModifierTargetExtensions.GetModifiers<ModifierCombatNoCounterAttacks>(defender);
        foreach (ModifierCombatNoCounterAttacks defenderDefMod in defenderDefensiveMods)
        {
            if (defenderDefMod != null && defenderDefMod.IsDefensive() == true)
            {
                return false;
            }
        }

        // A defender with no combat value left against this attacker cannot strike back.
        if (defender.GetMaxCombatValue(new CombatResults(defender, attacker)) <= 0)
        {
            return false;
        }

        if(defender.UnitData.IsDead || attacker.UnitData.IsDead) { return false; }

        // Counters only happen between adjacent hexes, so ranged attacks from farther away are
        // never answered.
        return HexHelper.AreAdjacentHexes(attackingHex, defendingHex);
    }

    /// <summary>
    /// Determines if the defender can counterattack, using the current hexes of both units.
    /// </summary>
    /// <param name="attacker">Attacker <see cref="UnitController"/>.</param>
    /// <param name="defender">Defender <see cref="UnitController"/>.</param>
    /// <returns>Returns True if the defender can attack back, returns False otherwise.</returns>
    public static bool CanDefenderCounterAttack(UnitController attacker, UnitController defender)
    {
        // The current hexes are used, so both units must be placed on the board; a null hex gives
        // false.
        return CanDefenderCounterAttack(attacker, defender, attacker.CurrentHex, defender.CurrentHex);
    }
}

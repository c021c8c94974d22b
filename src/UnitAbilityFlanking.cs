/*
 * Uses the adjacent-ability base to place a die-quantity modifier on each neighbouring enemy unit.
 * The modifier applies at the pre-roll timing while that enemy defends. When combat shows the
 * effect, it plays a sound and a marker on the defender.
 */
using System.Collections;
using UnityEngine;

// Daqan Lord of Eidolon ability
public class UnitAbilityFlanking : UnitAbilityAdjacentBase<ModifierCombatDieQuantity>
{
    public override string IconSpriteName { get { return "icon_Flanking"; } }


    // One additional die for the adjacent enemy unit when it defends
    protected override ModifierCombatDieQuantity CreateModifier(UnitController unit)
    {
        ModifierCombatDieQuantity ourMod = ModifierCombatDieQuantity.Create(unit, ModifierTiming.PreRoll, 1, ModifierCombatType.WhenDefender, this);
        if (ourMod != null)
        {
            // The modifier stays active but is hidden from the unit dialog; the null check covers
            // a Create that returned nothing.
            ourMod.ShowInUnitDialog = false;
        }

        return ourMod;
    }
    protected override bool IsValidAdjacentHex(HexController hex)
    {
        // On top of the base hex test, only hexes whose occupant is an enemy of this unit get the
        // modifier.
        return base.IsValidAdjacentHex(hex) && PhaseAttack.AreEnemyUnits(hex.Data.CurrentUnit, _unit);
    }

    public override IEnumerator CoroutineDisplayEffect(CombatResults combat)
    {
        AudioController.Play(SoundHookID.Ability_Flanking);
        EffectFactory.Create(EffectType.Flanked, combat.Defender.transform.position, Faction.Daqan);
        // The half-second wait holds the combat sequence while the marker plays.
        yield return new WaitForSeconds(0.5f);
    }
}

/*
 * Gives its unit a mobility modifier built from MobilityLevel. The base title and description are
 * filled in with that level. The display shows the mobility effect on the defender in its owner's
 * faction.
 */
using System.Collections;
using UnityEngine;

// (Lanius, Uthuk, Kula)
// Favor-specific Mobility ability
public class UnitAbilityMobility : UnitAbilityBase
{
    public int MobilityLevel;
    
    public override string ModifierTitle
    {
        // The base text is a format string: with MobilityLevel 1, a {0} placeholder becomes 1.
        get { return string.Format(base.ModifierTitle, MobilityLevel); }
    }

    public override string ModifierDescription
    {
        get { return string.Format(base.ModifierDescription, MobilityLevel); }
    }

    protected override void Initialize()
    {
        base.Initialize();

        ModifierMobility mobilityMod = ModifierMobility.Create(_unit, MobilityLevel, this);
        
        AddModifier(mobilityMod);
    }

    public override string IconSpriteName { get { return "icon_Mobility"; } }

    public override IEnumerator CoroutineDisplayEffect(CombatResults combat)
    {
        EffectFactory.Create(EffectType.Mobility, combat.Defender.transform.position,
                             GameController.Instance.GetPlayerForID(combat.Defender.UnitData.PlayerID).Data.Faction);
        // The half-second wait holds the combat sequence while the effect plays.
        yield return new WaitForSeconds(0.5f);
    }
}

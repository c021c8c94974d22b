/*
 * Sets up three modifiers for a flying unit when it is initialized. The first is a pre-roll
 * die-quantity change of -1 that applies while this unit defends. The second is a movement
 * modifier, and the third ignores every terrain type. The combat effect applies only when a
 * Melee-keyword attacker fights a defender that reports IsFlying. The effect shows a sound and a
 * marker on the defender.
 */
using System.Collections;
using UnityEngine;

// (Soteria, Lanius)
// Eidolon Flying ability
public class UnitAbilityFlying : UnitAbilityBase
{
    private ModifierCombatDieQuantity _meleeBonus;
    private ModifierMovement _movementBonus;
    private ModifierIgnoreTerrainMods _ignoreTerrain;

    public override string IconSpriteName { get { return "icon_Flying"; } }

    public override string ModifierTitle
    {
        get { return Localization.Get("Mod_Flying_Title"); }
    }
    public override string ModifierDescription
    {
        get { return Localization.Get("Mod_Flying_Description"); }
    }

    public override IEnumerator CoroutineDisplayEffect(CombatResults combat)
    {
        AudioController.Play(SoundHookID.Ability_Flying);
        EffectFactory.Create(EffectType.Flying, combat.Defender.transform.position, Faction.Daqan);
        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// The references are cleared after base teardown, and the null _ignoreTerrain then makes
    /// WillHaveCombatEffect return false.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        _meleeBonus = null;
        _movementBonus = null;
        _ignoreTerrain = null;
    }


    protected override void Initialize()
    {
        base.Initialize();

        _meleeBonus = ModifierCombatDieQuantity.Create(_unit, ModifierTiming.PreRoll, -1, ModifierCombatType.WhenDefender, this);
        // Each modifier is appended straight to _appliedModifiers, so that list holds all three in
        // creation order.
        _appliedModifiers.Add(_meleeBonus);

        _movementBonus = ModifierMovement.Create(_unit, 0, -1, true, false, this);
        _appliedModifiers.Add(_movementBonus);

        _ignoreTerrain = ModifierIgnoreTerrainMods.Create(_unit, ModifierIgnoreTerrainMods.TerrainTypeFlags.All, this);
        _appliedModifiers.Add(_ignoreTerrain);

    }

    public override bool WillHaveCombatEffect(CombatResults combat)
    {
        // _ignoreTerrain being set shows that Initialize has run and OnDestroy has not.
        if (combat == null || combat.Attacker == null || combat.Defender == null || _ignoreTerrain == null)
        {
            return false;
        }

        return combat.Attacker.UnitData.HasKeyword(UnitData.UnitKeyword.Melee) && combat.Defender.IsFlying;
    }
}

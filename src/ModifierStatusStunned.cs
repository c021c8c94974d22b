/*
 * Status effect that holds a unit in place: AddModifiers gives its UnitController movement,
 * no-attack, no-retreat-movement and no-counterattack modifiers, each added to _appliedModifiers,
 * and adds nothing when there is no UnitController. AddBattleFieldEffect parents one stun visual
 * to the battlefield object.
 */
using System.Linq;
using UnityEngine;

public class ModifierStatusStunned : ModifierStatusBase
{
    public ModifierStatusStunned()
        : base()
    {
    }

    public override string IconSpriteName { get { return "icon_Stunned"; } }

    protected override void Initialize()
    {
        _name = Localization.Get("Mod_Stunned_Title");
        _description = Localization.Get("Mod_Stunned_Description");
        _removeInstructions = Localization.Get("Mod_Stunned_Remove");
        _type = StatusEffectTypes.Stunned;
        base.Initialize();
    }

    protected override void AddModifiers()
    {
        UnitController unit = this.gameObject.GetComponent<UnitController>();
        if (unit == null) return;
        _appliedModifiers.Add(ModifierMovement.Create(unit, 0, 0, false, false, this));
        _appliedModifiers.Add(ModifierCombatNoAttack.Create(unit, ModifierCombatType.WhenAttacker | ModifierCombatType.WhenDefender, this));
        _appliedModifiers.Add(ModifierCombatNoRetreatMovement.Create(unit, this));
        _appliedModifiers.Add(ModifierCombatNoCounterAttacks.Create(unit, ModifierCombatType.WhenDefender, this));
    }

    public override void AddBattleFieldEffect()
    {
        // Returning when an effect exists keeps repeated calls from adding a second visual.
        if (_battlefieldEffect != null) return;

        base.AddBattleFieldEffect();
        EffectBase effect = EffectFactory.Create(EffectType.StunnedStatus, GetBattlefieldGameObject().transform.position);
        effect.transform.parent = GetBattlefieldGameObject().transform;
        // Only rotation is set, so the effect keeps the world position it was created at, that of
        // the battlefield object.
        effect.transform.rotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(0, 0, 0));

        _battlefieldEffect = effect.gameObject;
    }
}

/*
 * Hidden ability that, while a unit that is not a single unit sits at exactly 1 HP, holds a
 * modifier changing the Hit die result by -1/6, and drops it otherwise. It listens to health
 * changes from Initialize until Shutdown and shows the weakened effect at most once per weakened
 * stretch.
 */
using UnityEngine;


public class UnitAbilityWeakens : UnitAbilityBase {
    private ModifierCombatResultPercent _ourMod;
    private bool _hasDisplayedEffect;

    public bool IsEnabled { get { return _ourMod != null; }}
    public override bool Hidden { get { return true; }}
    public override string IconSpriteName { get { return "icon_Weakened"; } }


    public override bool WillHaveCombatEffect(CombatResults combat) {
        return true;
    }

    public void DisplayWeakenedEffect() {
        if (_hasDisplayedEffect == false && IsEnabled) {
            AudioController.Play(SoundHookID.Effect_Weakened);
            EffectFactory.Create(EffectType.WeakenedDebuff, this.transform.position);
            _hasDisplayedEffect = true;
        }
    }

    protected override void Initialize() {
        base.Initialize();

        _unit.UnitHealthChanged += OnUnitHPChanged;
        // Run once at start so a unit already at 1 HP is weakened without waiting for a change.
        OnUnitHPChanged(_unit);
    }

    protected override void Shutdown() {
        if (_unit != null) RemoveEventListeners();
    }

    private void RemoveEventListeners() {
        _unit.UnitHealthChanged -= OnUnitHPChanged;
    }


    private void AddNewModifier() {
        // Clears any earlier modifier before creating a new one.
        RemoveModifiers();
        _ourMod = ModifierCombatResultPercent.Create(_unit, DieResult.Hit, -1.0f/6.0f, this);
        AddModifier(_ourMod);
    }

    private void OnUnitHPChanged(UnitController unit) {
        if (unit.UnitData.CurrentHP == 1 &&
            unit.UnitData.IsSingleUnit == false) {
            if (_ourMod == null) {
                AddNewModifier();
            }
        }
        else {
            RemoveModifiers();
            // Resetting the flag lets the effect show again the next time the unit is weakened.
            _hasDisplayedEffect = false;
            _ourMod = null;
        }
    }
}

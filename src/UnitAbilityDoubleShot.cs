using System.Collections.Generic;
using System.Collections;
using UnityEngine;

// Scout Ability
//  If the unit does not move during the move phase, give it a second ranged attack this turn
public class UnitAbilityDoubleShot : UnitAbilityStationaryBase
{
    private bool _wasUsed = false;
    private ModifierCombatMultiAttack _secondAttack = null;
    private ModifierCombatResultPercent _hitChanceIncrease = null;

    public override string IconSpriteName { get { return "icon_DoubleShot"; } }

    /// <summary>
    /// Returns true at most once per attack phase; it sets both the shared ModifierUsed flag and
    /// _wasUsed, so later checks fail until these are reset.
    /// </summary>
    public override bool WillHaveCombatEffect(CombatResults combat)
    {
        if(!base.WillHaveCombatEffect(combat) || !combat.IsValid()
            || ModifierCombatMultiAttack.ModifierUsed
            || _secondAttack == null
            || _secondAttack.DeltaAttacks <= 0
            || _wasUsed)
        {
            return false;
        }

        // We have to wait until the last attack for this unit so the primary and all other secondary attacks have been completed
        if(ModifierCombatMultiAttack.HasPrimaryAttackLeft(combat.Attacker))
        {
            return false;
        }

        // Side effect in a query: marks the ability as consumed so no other multi-attack ability
        // fires in the same combat.
        ModifierCombatMultiAttack.ModifierUsed = _wasUsed = true;
        return true;
    }

    public override bool DestroyModifierAfterDisplay(ModifierBase mod)
    {
        if((mod == _secondAttack))
        {
            // The second attack modifier is destroyed only once its extra attack is spent;
            // otherwise it stays applied across display.
            return (_secondAttack == null || _secondAttack.DeltaAttacks == 0);
        }

        return base.DestroyModifierAfterDisplay(mod);
    }

    public override IEnumerator CoroutineDisplayEffect(CombatResults combat)
    {
        // Requires WillHaveCombatEffect to have set _wasUsed first; otherwise nothing is shown or
        // consumed.
        if(!IsUnitValid() || (_secondAttack == null) || _secondAttack.DeltaAttacks <= 0 || !_wasUsed)
        {
            yield break;
        }

        AudioController.Play(SoundHookID.Ability_DoubleShot);
        EffectBase effect = EffectFactory.Create(EffectType.Doubleshot, combat.Attacker.transform.position, Faction.Daqan);
        yield return StartCoroutine(EffectBase.CoroutineWaitForEffectCompletion(effect));

        // Remove now but keep it applied if the target dies before the second shot happens (The modifier adds it as an attack back during OnCombatClosed if the target dies)
        _secondAttack.DeltaAttacks = 0;
        // Releases the shared flag so other multi-attack abilities may apply afterwards.
        ModifierCombatMultiAttack.ModifierUsed = false;
    }

    public override void ModifierDestroyed(ModifierBase removedMod)
    {
        if(_secondAttack == removedMod)
        {
            _secondAttack = null;
        }
        else if(_hitChanceIncrease == removedMod)
        {
            _hitChanceIncrease = null;
        }

        base.ModifierDestroyed(removedMod);
    }
    
    protected override void Awake()
    {
        // Modifiers are not added on Initialize; they are added when the move phase begins.
        _addModifiersOnInitialize = false;
        
        base.Awake();
    }

    protected override void OnPhaseBegin(PhaseBase phase)
    {
        PhaseMove movePhase = phase as PhaseMove;
        if(movePhase == null)
        {
            return;
        }

        // Each time the move phase begins, apply the appropriate modifiers if the unit hasn't attacked
        if(_unit != null && _unit.IsActivated)
        {
            // Both modifiers are recreated if a move earlier in the game removed them.
            if(_secondAttack == null)
            {
                AddSecondAttackMod();
            }

            if(_hitChanceIncrease == null)
            {
                AddHitChanceMod();
            }

            // Registers the extra attack with the shared multi-attack bookkeeping; _secondAttack
            // is always non-null here after AddSecondAttackMod.
            ModifierCombatMultiAttack.ModifyAdditionalAttacks(_unit, _secondAttack.DeltaAttacks);
        }
    }

    protected override void OnPhaseEnded(PhaseBase phase)
    {
        if(phase as PhaseAttack != null)
        {
            // Each time the attack phase ends, destroy the modifiers if the unit has attacked
            _wasUsed = false;

            if(_hitChanceIncrease != null)
            {
                // This mod can definitely be removed. it only gives an advantage while using this ability
                _hitChanceIncrease.DestroyModifier();
            }

            // If the mods were removed at the beginning of the battle phase and
            //  we have no modifiers or only the second attack mod, reapply the mods since we didn't use the ability
            if(_appliedModifiers.Count == 0 || _secondAttack == null)
            {
                AddSecondAttackMod();
            }
            else if(_secondAttack != null)
            {
                // The mod was added after this. make sure the unit has another attack
                _secondAttack.DeltaAttacks = 1;
            }
        }
    }

    protected override void OnUnitMoved(UnitController movedUnit)
    {
        if(movedUnit != _unit)
        {
            return;
        }

        UnitActivation unitActivation = _unit.Activation;
        if(unitActivation == null)
        {
            return;
        }

        // If a unit moves, remove the extra attack modifier immediately!
        if(unitActivation.MovedDuringMovementPhase)
        {
            if(_secondAttack != null && _secondAttack.DeltaAttacks > 0)
            {
                // Removes the extra attack count before the modifiers are cleaned up, so the
                // shared bookkeeping matches.
                ModifierCombatMultiAttack.ModifyAdditionalAttacks(_unit, -_secondAttack.DeltaAttacks);
            }

            CleanupModifiers();
        }
        else if(_appliedModifiers.Count == 0 && !_wasUsed)
        {
            // Reapply the modifiers if the unit is restored to its original position
            AddNewModifiers();
            ModifierCombatMultiAttack.ModifyAdditionalAttacks(_unit, _secondAttack.DeltaAttacks);
        }
    }

    protected override void AddNewModifiers()
    {
        AddSecondAttackMod();
        AddHitChanceMod();
    }

    protected override void CleanupModifiers()
    {
        base.CleanupModifiers();

        _secondAttack = null;
        _hitChanceIncrease = null;
    }

    private void AddSecondAttackMod()
    {
        if(_secondAttack != null)
        {
            // Replaces any existing modifier so at most one of each type is applied.
            _secondAttack.DestroyModifier();
        }
        
        _secondAttack = ModifierCombatMultiAttack.Create(_unit, 1, this);
        AddModifier(_secondAttack);
    }

    private void AddHitChanceMod()
    {
        if(_hitChanceIncrease != null)
        {
            _hitChanceIncrease.DestroyModifier();
        }
        // Adds 1/6 hit chance, one extra die face worth.
        _hitChanceIncrease = ModifierCombatResultPercent.Create(_unit, DieResult.Hit, 1/6f, this);
        AddModifier(_hitChanceIncrease);
    }
}

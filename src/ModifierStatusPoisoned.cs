/*
 * Status effect that turns Lore dice into damage against its unit when it defends. AddModifiers
 * attaches a PreLore ModifierCombatLoreAbility and keeps a reference to it. WillHaveCombatEffect
 * is true only when that same component sits on a living defender and a Lore face was rolled.
 * CoroutineDisplayEffect then plays the attack animation if not yet shown, the poison sound and
 * effect, and runs the damage sequence.
 */
using System.Collections;
using System.Collections.Generic;

public class ModifierStatusPoisoned : ModifierStatusBase
{
    private ModifierCombatLoreAbility _poisonLoreModifier;

    public ModifierStatusPoisoned() 
        : base()
    {
    }    

    public override string IconSpriteName { get { return "icon_Poisoned"; } }

    public override bool WillHaveCombatEffect(CombatResults combat)
    {
        // A null reference means RemoveModifiers has already run, so the status no longer acts.
        if (_poisonLoreModifier != null && !combat.Defender.UnitData.IsDead && combat.GetDieFaceCount(DieResult.Lore) > 0)
        {
            ModifierCombatLoreAbility[] lores = combat.Defender.GetComponents<ModifierCombatLoreAbility>();
            if (lores == null) return false;
            for (int i = 0; i < lores.Length; i++)
            {
                // Compares references, so only the Lore ability created by this status counts, not
                // one added by another source.
                if (lores[i] == _poisonLoreModifier) return true;
            }            
        }
        return false;
    }

    public override IEnumerator CoroutineDisplayEffect(CombatResults combat)
    {
        if (!combat.CombatAnimationDisplayed)
        {
            yield return StartCoroutine(PhaseAttack.CoroutinePerformAttackAnimation(combat.Attacker, combat.Defender.transform.position));
            // Setting the flag stops a second animation when several effects resolve in the same
            // combat.
            combat.CombatAnimationDisplayed = true;
        }

        AudioController.Play(SoundHookID.Effect_Poison_Damage);
        EffectFactory.Create(EffectType.PoisonDamage, combat.Defender.transform.position);

        List<CombatDie> loreResults = combat.GetDiceWithFace(DieResult.Lore);
        int amtDmg = loreResults != null ? loreResults.Count : 0;
        if (amtDmg > 0)
        {
            GameUICombatResults combatUI = GameUIManager.Instance.CombatArea;
            if (combatUI != null)
            {
                combatUI.AddContinuousPipEffectToDice(loreResults, EffectType.PipLoreBG);
            }
            // The Lore die count is passed negated, e.g. 3 Lore dice give -3.
            yield return StartCoroutine(DamageLogic.CoroutineCombatDamageSequence(-amtDmg, combat));
        }
    }

    protected override void Initialize()
    {
        _name = Localization.Get("Mod_Poisoned_Title");
        _description = Localization.Get("Mod_Poisoned_Description");
        _removeInstructions = Localization.Get("Mod_Poisoned_Remove");
        _type = StatusEffectTypes.Poison;
        base.Initialize();
    }

    protected override void AddModifiers()
    {
        _poisonLoreModifier = ModifierCombatLoreAbility.Create(GetComponent(typeof(IModifierTarget)) as IModifierTarget, ModifierTiming.PreLore, this);
        _appliedModifiers.Add(_poisonLoreModifier);       
    }

    protected override void RemoveModifiers()
    {
        base.RemoveModifiers();
        _poisonLoreModifier = null;
    }

    public override void AddBattleFieldEffect()
    {
        // An existing effect means this was already called; returning keeps a single visual.
        if (_battlefieldEffect != null) return;

        base.AddBattleFieldEffect();
        EffectBase effect = EffectFactory.Create(EffectType.PoisonStatus, GetBattlefieldGameObject().transform.position);
        effect.transform.parent = GetBattlefieldGameObject().transform;
        // After parenting, a zero local position centres the effect on the battlefield object and
        // makes it follow that object.
        effect.transform.localPosition = UnityEngine.Vector3.zero;
        effect.transform.rotation = UnityEngine.Quaternion.identity;

        _battlefieldEffect = effect.gameObject;
    }
}

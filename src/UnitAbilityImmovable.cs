/*
 * Gives its unit a retreat-quantity modifier set to -ImmovableLevel. After every combat, the
 * UnitCombatDone event puts that value back. The ability reports an effect when the combat has a
 * pending retreat, or has morale faces while the modifier still reduces retreats. Its display
 * coroutine highlights up to AppliedRetreatsThisCombat dice showing the face being processed. It
 * then plays the sound and an effect in the defender's faction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Daqan Legend ability
public class UnitAbilityImmovable : UnitAbilityBase
{
    /// <summary>
    /// Value that is passed upon initialization. Please don't change it at runtime.
    /// </summary>
    public int ImmovableLevel;

    public override string IconSpriteName
    {
        get { return "icon_Immovable"; }
    }
    
    public override string ModifierDescription
    {
        // The localized text is a format string: with ImmovableLevel 2, a {0} placeholder becomes
        // 2.
        get { return string.Format(Localization.Get(Description), ImmovableLevel); }
    }

    public override string ModifierTitle
    {
        get { return string.Format(Localization.Get(Name), ImmovableLevel); }
    }

    protected override void Initialize()
    {
        base.Initialize();
        AddNewModifier();

        // Unhooking before hooking keeps a repeated Initialize from subscribing ResetModifiers
        // twice.
        _unit.UnitCombatDone -= ResetModifiers;
        _unit.UnitCombatDone += ResetModifiers;
    }

    protected override void OnDestroy()
    {
        _unit.UnitCombatDone -= ResetModifiers;

        base.OnDestroy();
    }

    // Reapply modifiers at end of combat. These shouldn't be removed permanently
    protected void ResetModifiers(UnitController unitSource)
    {
        // Every entry in _appliedModifiers must be a ModifierCombatRetreatQty, or the cast throws;
        // each one is set back to the full reduction.
        foreach(var mod in _appliedModifiers)
        {
            ((ModifierCombatRetreatQty)mod).DeltaRetreats = -ImmovableLevel;
        }
    }


    public void AddNewModifier()
    {
        // With ImmovableLevel 2, the modifier starts at DeltaRetreats -2.
        ModifierCombatRetreatQty immovableMod = ModifierCombatRetreatQty.Create(_unit, -ImmovableLevel, this);
        AddModifier(immovableMod);
    }


    public override bool WillHaveCombatEffect(CombatResults combat)
    {
        if (combat == null || !combat.IsValid() || _appliedModifiers.Count < 1)
        {
            return false;
        }

        // Only the first applied modifier is read.
        ModifierCombatRetreatQty ourMod = _appliedModifiers[0] as ModifierCombatRetreatQty;
        if(ourMod == null)
        {
            return false;
        }

        // A pending retreat is enough. Without one, morale faces count only while DeltaRetreats is
        // non-zero: if morale faces exist but DeltaRetreats is 0, the result is false.
        return combat.HasPendingRetreat || (combat.GetDieFaceCount(DieResult.Morale) > 0 && ourMod.DeltaRetreats != 0);
    }

    public override IEnumerator CoroutineDisplayEffect(CombatResults combat)
    {
        // These are the dice showing the face currently being processed; with none, nothing is
        // shown.
        List<CombatDie> affectedDice = combat.GetDiceWithFace(combat.DieResultProcessing);
        if(affectedDice == null || affectedDice.Count <= 0)
        {
            yield break;
        }

        int numDiceBlocked = 0;
        GameUICombatResults combatUI = GameUIManager.Instance.CombatArea;

        // get the pip that we're blocking from the modifier
        ModifierCombatRetreatQty ourMod = _appliedModifiers[0] as ModifierCombatRetreatQty;
        if(ourMod != null)
        {
            numDiceBlocked = ourMod.AppliedRetreatsThisCombat;
            DebugBehaviour.Log("Immovable Dice Blocked: " + numDiceBlocked);
        }

        List<CombatDie> blockedDice = new List<CombatDie>();
        // The loop stops at the smaller count: 3 blocked retreats with 2 matching dice mark 2
        // pips.
        for(int index = 0; index < numDiceBlocked && index < affectedDice.Count; index++)
        {
            // AddUniqueItem keeps each pip once, even if the same pip is returned twice.
            FENVIBEXTools.AddUniqueItem(blockedDice, combatUI.GetNextPipWithoutPipEffect(affectedDice[index].Result));
        }

        GameUIManager.Instance.CombatArea.AddContinuousPipEffectToDice(blockedDice, EffectType.PipLoreBG);

        AudioController.Play(SoundHookID.Ability_Immovable);
        // The effect colour comes from the faction of the player who owns the defender.
        EffectBase effect = EffectFactory.Create(EffectType.Immovable, combat.Defender.transform.position,
                                                 GameController.Instance.GetPlayerForID(combat.Defender.UnitData.PlayerID).Data.Faction);
        yield return StartCoroutine(EffectBase.CoroutineWaitForEffectCompletion(effect));
    }
}

/*
 * Protects all of the caster's units until the caster's next turn. Each unit gets a hidden
 * modifier that ignores one point of combat damage and one that changes retreats by -1.
 * PerformCardPlayLogic runs either after the local camera and effect sequence or on an enemy play;
 * it records the caster, applies the modifiers and subscribes to PlayerTurnBegin. Each modified
 * unit is also subscribed to UnitCombatDone, whose handler restores both values after every
 * combat. CoroutineDisplayEffect highlights a pip at the Damage and Retreat steps and, once per
 * combat, reveals the card when the caster is the local player's enemy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class LoreCardStalwartDefenders : LoreCardBase, ILoreTarget<IEnumerable<UnitController>>, ILoreAdhoc, ILoreTargetMultipleUnits, IModifierSource
{
    private const string kFxLocKey = "Effect_StalwartDefenders";

    /// <summary>
    /// Last combat already announced. The reveal, blue effect and one-second pause happen once per
    /// combat, while the pip highlight repeats on every call.
    /// </summary>
    private CombatResults _lastDisplayedCombat;

    private PlayerController _castingPlayer;

    #region Ctor
    public LoreCardStalwartDefenders()
    {
        _typeID = LoreCardID.Daqan_StalwartDefenders;
        _playType = LoreCardPlayType.Defensive;
        _phaseIcon = "PhaseCombat";

        Cost = 5;
    }

    #endregion

    #region ILoreAdhoc

    public void Reset()
    {
        RemoveAllLoreCardEffects();
        Target = null;
    }

    public float CalculateBestScore()
    {
        float score = 0.0f;
        var allUnits = GameController.Instance.CurrentPlayer.GetAllUnits();
        if (allUnits != null)
        {
            foreach (var unit in allUnits)
            {
                // Each unit adds a fifth of its hex score, so three units on hexes scoring 1, 2
                // and 2 give 1.0.
                score += 0.2f * AIBaseLogic.GetHexScoreForUnit(unit, unit.CurrentHex);
            }
        }
        return score;
    }
    #endregion

    #region LoreCardBase Overrides

    public IEnumerable<UnitController> Target { get; set; }

    public void ApplyToTarget(IEnumerable<UnitController> target)
    {
        if (target == null)
        {
            return;
        }
        foreach (var toMod in target)
        {
            if (toMod == null)
            {
                continue;
            }
            var blockMod = ModifierCombatDamageBlock.Create(toMod, 1, this);
            // Both modifiers start hidden, and CoroutineDisplayEffect hides them again after every
            // display.
            blockMod.IsHidden = true;
            _addedMods.Add(blockMod);
            var retreatMod = ModifierCombatRetreatQty.Create(toMod, -1, this);
            retreatMod.IsHidden = true;
            _addedMods.Add(retreatMod);
            // Subscribing the unit lets ResetUnitModifiers restore these values after each of its
            // combats.
            RegisterUnitForEvents(toMod);
        }
    }

    public void RemoveFromTarget(IEnumerable<UnitController> target)
    {
        RemoveAllLoreCardEffects();
    }

    public override IEnumerator CoroutineDisplayEffect(CombatResults combat)
    {
        yield return null;

        // Only the Damage and Retreat steps are shown, the two results these modifiers change.
        if (combat.CurrentModifierTiming != ModifierTiming.Damage && combat.CurrentModifierTiming != ModifierTiming.Retreat)
            yield break;

        var affectedDice = new List<CombatDie>();
        var resolvingDice = combat.GetDiceWithFace(combat.DieResultProcessing);

        GameUICombatResults combatUI = GameUIManager.Instance.CombatArea;

        // Highlight the retreat icon
        if (resolvingDice.Count > 0)
        {
            affectedDice.Add(combatUI.GetNextPipWithoutPipEffect(combat.DieResultProcessing));

            if (affectedDice.Count > 0)
            {
                GameUIManager.Instance.CombatArea.AddContinuousPipEffectToDice(affectedDice, EffectType.PipLoreBG);
            }
        }

        if (_lastDisplayedCombat != combat)
        {
            // An enemy caster's hidden defensive card is revealed first, then visuals are added to
            // every unit of that caster.
            if (_castingPlayer.IsEnemyToLocalPlayer)
            {
                yield return PersistentGameObject.Instance.StartCoroutine(CoroutineRevealHiddenDefensiveCard(_castingPlayer));

                var playerUnits = _castingPlayer.GetAllUnits();

                if (playerUnits != null)
                {
                    foreach (var toBuff in playerUnits)
                    {
                        AddVisualsToTarget(toBuff, _castingPlayer);
                    }
                }
            }

            EffectFactory.Create(EffectType.LoreEffectBlue, combat.Defender.transform.position);

            yield return new WaitForSeconds(1.0f);

            _lastDisplayedCombat = combat;
        }

        // Runs on every display call, so the modifiers stay hidden between combats.
        SetAllModsVisibility(false);
    }

    public override bool PlayCardLocalPlayer()
    {
        if (!base.PlayCardLocalPlayer())
            return false;
        // Returns true at once; the camera move, effects and card logic finish later in the
        // coroutine.
        PersistentGameObject.Instance.StartCoroutine(CoroutinePlayCardLocalPlayer());
        return true;
    }

    protected IEnumerator CoroutinePlayCardLocalPlayer()
    {
        var playerUnits = GameController.Instance.CurrentPlayer.GetAllUnits();

        yield return PersistentGameObject.Instance.StartCoroutine(
            CameraController.Instance.CoroutineAnimateToStartPosition(GameController.Instance.LocalPlayer));

        AudioController.Play(SoundHookID.LorePower_Daqan_StalwartDefenders);
        if (playerUnits != null)
        {
            foreach (var toMod in playerUnits)
            {
                EffectFactory.Create(EffectType.StalwartDefenders, toMod.transform.position);
                AddVisualsToTarget(toMod);
            }
        }


        // Card logic runs only after the camera has reached the local player's start position.
        PerformCardPlayLogic();
    }

    protected override void RemoveAllLoreCardEffects()
    {
        // Each modified unit is unsubscribed before the base removal. A unit holds two modifiers,
        // so it is unsubscribed twice, which is harmless because removing an absent handler does
        // nothing.
        foreach (var cur in _addedMods)
        {
            UnregisterUnitForEvents(cur.Target as UnitController);
        }

        base.RemoveAllLoreCardEffects();
        if (GameController.Instance != null)
        {
            GameController.Instance.PlayerTurnBegin -= OnPlayerTurnBegin;
        }
    }

    public override void ModifierDestroyed(ModifierBase destroyedMod)
    {
        // Once either modifier on a unit is destroyed, the unit stops receiving resets for both.
        UnregisterUnitForEvents(destroyedMod.Target as UnitController);
        base.ModifierDestroyed(destroyedMod);
    }
    #endregion


    #region protected Methods

    protected void RegisterUnitForEvents(UnitController addUnit)
    {
        if (addUnit == null)
            return;

        // Unsubscribing first prevents a second handler if the same unit is registered again.
        UnregisterUnitForEvents(addUnit);
        addUnit.UnitCombatDone += ResetUnitModifiers;
    }

    protected void UnregisterUnitForEvents(UnitController removeUnit)
    {
        if (removeUnit == null)
            return;

        removeUnit.UnitCombatDone -= ResetUnitModifiers;
    }

    protected void ResetUnitModifiers(UnitController unit)
    {
        // Gotta find the modifiers on the unit
        var mods = _addedMods.FindAll((ModifierBase mod) =>
        {
            return mod.Target == unit;
        });


        // Restores the values ApplyToTarget set, one point of damage to ignore and a retreat
        // change of -1, so the next combat starts with full protection.
        foreach (var cur in mods)
        {
            {
                ModifierCombatDamageBlock block = cur as ModifierCombatDamageBlock;
                if (block != null)
                {
                    block.DamageToIgnore = 1;
                }
            }
            {
                ModifierCombatRetreatQty retreat = cur as ModifierCombatRetreatQty;
                if (retreat != null)
                {
                    retreat._deltaRetreats = -1;
                }
            }
        }

    }

    protected void PerformCardPlayLogic()
    {
        _castingPlayer = GameController.Instance.CurrentPlayer;
        var playerUnits = GameController.Instance.CurrentPlayer.GetAllUnits();

        if (playerUnits != null)
        {
            ApplyToTarget(playerUnits);
        }

        GameController.Instance.PlayerTurnBegin += OnPlayerTurnBegin;
        CardComplete(null);
    }

    protected void OnPlayerTurnBegin(PlayerController startingPlayer)
    {
        // Check if it is the opposite of us (the player who cast this), if it is, we need to hide the negative effects being done to us
        if (_castingPlayer != startingPlayer)
        {
            HidePassiveEffectsForPassAndPlay();
            return;
        }
        // On the caster's own turn the card ends: the subscription is dropped, the modifiers are
        // removed, the shield is hidden and, for an enemy caster, the lore display is corrected.
        GameController.Instance.PlayerTurnBegin -= OnPlayerTurnBegin;
        RemoveAllLoreCardEffects();
        GameUIManager.Instance.HideLoreShieldForPlayer(_castingPlayer);
        if (_castingPlayer.IsEnemyToLocalPlayer)
        {
            GameUIManager.Instance.SetHiddenLoreAmountForPlayer(_castingPlayer, 0);
            GameUIManager.Instance.EnemyArea.SetLoreQty(_castingPlayer.Data.LoreCount);                        
        }
    }

    public override IEnumerator CoroutineEnemyLoreCardPlayed()
    {
        yield return PersistentGameObject.Instance.StartCoroutine(base.CoroutineEnemyLoreCardPlayed());

        // A play cancelled during the base reveal applies nothing.
        if (_wasCancelled)
            yield break;

        PerformCardPlayLogic();

        yield return null;
    }
    #endregion

    #region IModifierSource

    /// <summary>
    /// Explicit members forwarding to the card's own icon, title and description.
    /// </summary>
    string IModifierSource.IconSpriteName
    {
        get
        {
            return IconSpriteName;
        }
    }

    string IModifierSource.ModifierTitle
    {
        get
        {
            return ModifierTitle;
        }
    }

    string IModifierSource.ModifierDescription
    {
        get
        {
            return ModifierDescription;
        }
    }
    #endregion
}

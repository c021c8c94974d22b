/*
 * Gives one chosen ranged unit that can still attack an extra combat die. It also adds a
 * ModifierCombatResultPercent for DieResult.Hit, unless UnitAbilityDoubleShot already gives the
 * unit one. The card is offered only during an attack phase that has units able to attack, and it
 * is put only in a deck that contains a ranged unit. After selection it subscribes to PhaseEnded,
 * and the first phase end removes its modifiers; RemoveAllLoreCardEffects also drops that
 * subscription.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Add one <All> and one <HIT>.
/// </summary>
public class LoreCardTakeAim : LoreCardSelectUnitBase, ILorePredetermine, IModifierSource
{
    #region Ctor

    public LoreCardTakeAim()
    {
        _typeID = LoreCardID.Daqan_TakeAim;
        _playType = LoreCardPlayType.Offensive;
        _phaseIcon = "PhaseCombat";
        _fxTextKey = "Effect_TakeAim";

        Cost = 2;
    }

    #endregion

    #region LoreCardSelectBase Overrides
    public override bool IsUnitValidTarget(UnitController target)
    {
        return base.IsUnitValidTarget(target) && target.UnitData.IsRanged;
    }

    public override bool CanLoreCardBePlayed()
    {
        if (!base.CanLoreCardBePlayed())
            return false;

        var phaseAttack = GameController.Instance.CurrentPhase as PhaseAttack;
        if (phaseAttack == null)
            return false;
        var unitsThatCanAttack = phaseAttack.FindUnitsThatCanAttack();
        if (unitsThatCanAttack.Count <= 0)
            return false;

        return true;
    }

    public override bool IncludeCardInDeckForUnits(IEnumerable<UnitController> playerUnits)
    {
        // We must check that we have ranged units to attack
        foreach (var unit in playerUnits)
        {
            if (unit != null && unit.UnitData.IsRanged)
                return base.IncludeCardInDeckForUnits(playerUnits);
        }
        return false;
    }

    protected override IEnumerator CoroutinePerformLoreCardOnSelection(List<UnitController> units)
    {
        // Exactly one unit must be selected; otherwise the count is logged and nothing is applied.
        if (units.Count != 1)
        {
            DebugBehaviour.Log("LoreCardRuneBlade - More units than expected. Expected: 1 Received: " + units.Count);
            yield break;
        }

        var unitToMod = units[0];

        // Set up Camera
        yield return PersistentGameObject.Instance.StartCoroutine(
            CameraController.Instance.CoroutineAnimateFocusWorldPositionTo(unitToMod.transform.position, 0.85f));

        AudioController.Play(SoundHookID.LorePower_Daqan_TakeAim);

        EffectFactory.Create(EffectType.TakeAim, unitToMod.transform.position);

        AddVisualsToTarget(unitToMod);

        // The first phase that ends after this removes the card's effects.
        GameController.Instance.PhaseEnded += OnCombatPhaseEnded;

        EndUtility();

        yield return new WaitForSeconds(2.0f);

        yield return null;
    }

    protected override void RemoveAllLoreCardEffects()
    {
        // Dropping the PhaseEnded subscription here means OnCombatPhaseEnded needs no unsubscribe
        // of its own, and a later phase end does nothing.
        base.RemoveAllLoreCardEffects();
        if (GameController.Instance != null)
        {
            GameController.Instance.PhaseEnded -= OnCombatPhaseEnded;
        }
    }

    private void OnCombatPhaseEnded(PhaseBase endingPhase)
    {
        RemoveAllLoreCardEffects();
    }

    protected override void ApplyCardInternal(UnitController unitToMod)
    {
        base.ApplyCardInternal(unitToMod);
        if (unitToMod == null)
            return;

        _addedMods.Add(ModifierCombatDieQuantity.Create(unitToMod, 1, ModifierCombatType.WhenAttacker, this));
        // When the unit's UnitAbilityDoubleShot already supplies a ModifierCombatResultPercent,
        // the method returns early, so the card adds only the extra die.
        var ability = unitToMod.GetComponent<UnitAbilityDoubleShot>();
        if (ability != null)
        {
            var mods = unitToMod.GetModifiersWithSource<ModifierBase>(ability, false);
            if (mods != null)
            {
                for (int i = 0; i < mods.Length; i++)
                {
                    if (mods[i] is ModifierCombatResultPercent)
                        return;
                }
            }
        }
        // Passes 1/6, about 0.167, for DieResult.Hit.
        _addedMods.Add(ModifierCombatResultPercent.Create(unitToMod, DieResult.Hit, (1.0f / 6.0f), this));
    }

    public override bool CanBePlayedOnUnit(UnitController target)
    {
        // Can't attack twice.
        return base.CanBePlayedOnUnit(target) && target.UnitData.IsRanged && target.CanAttack();
    }
    #endregion

    #region ILorePredetermine
    void ILorePredetermine.Reset()
    {
        base.Reset();
    }
    #endregion
}

/*
 * Implements an offensive lore card that poisons one unpoisoned unit of the next player. That unit
 * must be next to a poisoned unit of its own side. The card goes into a deck only if the units
 * include the Uthuk_ViperLegion type. Players may use it in the attack or mobility phase, but the
 * AI scores it only in the attack phase. When applied, a poison component is added at once, and
 * its battlefield effect is shown later in the selection coroutine after the animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Select 1 unpoisoned enemy unit that is adjacent to a poisoned unit of its own side. That unit becomes poisoned.
/// </summary>
public class LoreCardDeathAdder : LoreCardSelectUnitBase, ILoreAdhoc, IModifierSource
{
    /// <summary>
    /// An offensive combat-phase card costing 2 lore.
    /// </summary>
    public LoreCardDeathAdder()
    {
        _typeID = LoreCardID.Uthuk_DeathAdder;
        _playType = LoreCardPlayType.Offensive;
        _phaseIcon = "PhaseCombat";
        _fxTextKey = "Effect_DeathAdder";
        Cost = 2;
    }

    /// <summary>
    /// Returns -1 when no unit is selectable, when the phase is not the attack phase, or when no
    /// selectable unit stands on a hex the current attackers can reach. Otherwise it picks one such
    /// unit at random as Target. The score is 1 + 0.1 per candidate, so 3 candidates give 1.3.
    /// </summary>
    public float CalculateBestScore()
    {
        HashSet<UnitController> validUnits = GetSelectableUnits();
        if (validUnits == null || validUnits.Count == 0)
        {
            return -1;
        }

        PhaseAttack attackPhase = GameController.Instance.CurrentPhase as PhaseAttack;
        if (attackPhase == null)
        {
            return -1;
        }

        // Find units that can be attacked and the neighbors of that attacking unit
        List<UnitController> unitsThatCanAttack = attackPhase.FindUnitsThatCanAttack();
        HashSet<HexController> hexesCanAttack = new HashSet<HexController>();
        foreach (UnitController unit in unitsThatCanAttack)
        {
            PhaseAttack.AddAttackableHexes(unit, unit.CurrentHex, hexesCanAttack);
        }

        // Find all units that can be poisoned by the player
        List<UnitController> unitValidTargets = new List<UnitController>();
        foreach (UnitController unit in validUnits)
        {
            if (hexesCanAttack.Contains(unit.CurrentHex))
            {
                unitValidTargets.Add(unit);
            }
        }

        if (unitValidTargets.Count == 0)
        {
            return -1;
        }

        Target = FENVIBEXTools.GetRandomElementFENVIBEX(unitValidTargets);

        return 1.0f + (0.1f * unitValidTargets.Count);
    }

    /// <summary>
    /// Returns false for an empty list or when no Uthuk_ViperLegion unit is present; only then does
    /// the base rule decide.
    /// </summary>
    public override bool IncludeCardInDeckForUnits(IEnumerable<UnitController> playerUnits)
    {
        foreach (UnitController unit in playerUnits)
        {
            if (unit != null && unit.UnitData.UnitID == UnitData.UnitType.Uthuk_ViperLegion)
            {
                return base.IncludeCardInDeckForUnits(playerUnits);
            }
        }

        return false;
    }

    public override bool CanLoreCardBePlayed()
    {
        if (!base.CanLoreCardBePlayed())
        {
            return false;
        }

        // Can be played during the attack or mobility phase
        GameController gc = GameController.Instance;
        bool isPhaseAttack = gc.CurrentPhase is PhaseAttack;
        bool isPhaseMobility = gc.CurrentPhase is PhaseMobility;
        return isPhaseAttack || isPhaseMobility;
    }

    /// <summary>
    /// Poisoned units are excluded.
    /// </summary>
    public override bool CanBePlayedOnUnit(UnitController target)
    {
        if (!base.CanBePlayedOnUnit(target))
        {
            return false;
        }

        // Must be able to apply this to unpoisoned units with at least 1 adjacent poisoned unit
        if (target.HasModifier<ModifierStatusPoisoned>(false))
        {
            return false;
        }

        // Counts only neighbours at distance 1 that hold another unit of the target's own player
        // that is already poisoned.
        HashSet<HexController> hexes = HexBoard.GetNeighborHexes(target.CurrentHex, 1, delegate(HexController hex)
        {
            return hex != null && hex.Data.CurrentUnit != null && hex.Data.CurrentUnit != target &&
                   hex.Data.CurrentUnit.UnitData.PlayerID == target.UnitData.PlayerID &&
                   hex.Data.CurrentUnit.HasModifier<ModifierStatusPoisoned>(false);
        });

        return hexes != null && hexes.Count > 0;
    }

    /// <summary>
    /// The base call runs first and gets the same unit, even when that unit is null.
    /// </summary>
    protected override void ApplyCardInternal(UnitController unitToMod)
    {
        base.ApplyCardInternal(unitToMod);
        if (unitToMod == null)
        {
            return;
        }

        // Mark by adding this and keeping track of it locally
        ModifierStatusPoisoned mod = unitToMod.gameObject.AddComponent<ModifierStatusPoisoned>();
        // The battlefield visual is not started here; CoroutinePerformLoreCardOnSelection calls
        // AddBattleFieldEffect after the animation.
        mod.AddEffectOnStartup = false;
        _addedMods.Add(mod);
    }

    protected override HashSet<UnitController> GetSelectableUnits()
    {
        // Candidates come only from the next player's units.
        return GetValidSelectableUnits(this, GameController.Instance.GetNextPlayer().GetAllUnits());
    }

    protected override IEnumerator CoroutinePerformLoreCardOnSelection(List<UnitController> units)
    {
        // Exactly one unit is expected. Otherwise, or when that unit is null, it stops without
        // calling EndUtility.
        if (units.Count != 1)
        {
            DebugBehaviour.Log("LoreCardDeathAdder - More units than expected. Expected: 1 Received: " + units.Count);
            yield break;
        }

        UnitController unitToMod = units[0];
        if (unitToMod == null)
        {
            yield break;
        }

        yield return PersistentGameObject.Instance.StartCoroutine(CameraController.Instance.CoroutineAnimateFocusWorldPositionTo(unitToMod.transform.position, 0.85f));

        AudioController.Play(SoundHookID.LorePower_Uthuk_DeathAdder);
        EffectFactory.Create(EffectType.DeathAdder, unitToMod.transform.position);

        yield return new WaitForSeconds(1.5f);

        // Apply the visuals to the hexes
        if (_addedMods.Count > 0)
        {
            ModifierStatusPoisoned poisonStatus = null;
            // Only the entries that are poison components get the visual; other modifiers in the
            // list are skipped.
            foreach (ModifierBase mod in _addedMods)
            {
                poisonStatus = mod as ModifierStatusPoisoned;
                if (poisonStatus != null)
                {
                    poisonStatus.AddBattleFieldEffect();
                }
            }
        }

        yield return new WaitForSeconds(1.0f);

        // EndUtility runs before the last 1.5 second wait, so the coroutine keeps running a little
        // after the play is ended.
        EndUtility();

        yield return new WaitForSeconds(1.5f);
    }

    #region ILoreAdhoc implementation

    void ILoreAdhoc.Reset()
    {
        Reset();
    }

    #endregion
}

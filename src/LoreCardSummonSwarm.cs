/*
 * Places Swarm terrain on empty hexes that have no terrain yet. The local player picks the hexes
 * through a UtilitySelectHex limited to three picks; each pick adds a TerrainSwarm at once, and
 * confirming turns the chosen hexes into net indices passed to CardComplete. On the receiving
 * side, CoroutinePlayNetCard resolves those indices into Target, and CoroutineEnemyLoreCardPlayed
 * frames them with the camera. It then lets the base coroutine offer a block, and if not cancelled
 * applies the swarms and reports the same indices. CalculateBestScore ranks candidate hexes for
 * the AI and stores the top three as Target.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Place 3 Swarm tokens on target empty hexes
/// </summary>
public class LoreCardSummonSwarm : LoreCardBase, ILoreAdhoc, ILoreTarget<IEnumerable<HexController>>
{
    /// <summary>
    /// Set by PlayCardLocalPlayer and read back in OnUtilityComplete to detach the confirm handler
    /// and end the selection.
    /// </summary>
    private UtilitySelectHex _utility;

    public LoreCardSummonSwarm()
    {
        _typeID = LoreCardID.Uthuk_SummonSwarm;
        _playType = LoreCardPlayType.Offensive;
        _phaseIcon = "PhaseCombat";
        Cost = 4;
    }

    #region Lore Card Methods
    /// <summary>
    /// Written by ApplyToTarget, CalculateBestScore and CoroutinePlayNetCard, and cleared by Reset;
    /// it may be null, in which case CoroutineEnemyLoreCardPlayed skips both framing and applying.
    /// </summary>
    public IEnumerable<HexController> Target { get; set; }
    public void ApplyToTarget(IEnumerable<HexController> target)
    {
        // Target the given hexes
        Target = target;
    }
    public void RemoveFromTarget(IEnumerable<HexController> target)
    {
        // The argument is ignored; Reset strips every effect this card added and clears Target.
        Reset();
    }
    public void Reset()
    {
        RemoveAllLoreCardEffects();
        Target = null;
    }

    /// <summary>
    /// Side effect: the three chosen hexes are stored in Target so a later AI play uses exactly the
    /// hexes that were scored.
    /// </summary>
    public float CalculateBestScore()
    {
        HashSet<HexController> hexesToSelectFrom = GetSelectableHexes();
        // Can't place if there's not enough valid hexes
        if (hexesToSelectFrom == null || hexesToSelectFrom.Count < 3)
        {
            // Fewer than three selectable hexes cannot fill the card, so it is scored as
            // unplayable.
            return -1f;
        }

        int enemyID = GameController.Instance.GetNextPlayer().Data.ID;
        List<HexController> surroundingHexes = new List<HexController>();

        System.Func<HexController, float> getWeightFunc = (HexController hex) =>
        {
            // The list is shared across calls and must be cleared, otherwise neighbours of
            // previously weighed hexes would add to this hex's score.
            surroundingHexes.Clear();
            float weight = 0f;

            // Swarms score better next to enemy units
            HexBoard.HexFilterFunc swarmConnectionFilter = (HexController surroundingHex) =>
            {
                return (surroundingHex != null &&
                        !surroundingHex.Data.IsEmpty &&
                        surroundingHex.Data.CurrentUnit.UnitData.PlayerID == enemyID);
            };
            // Collects only the adjacent hexes (radius 1) holding an enemy unit, so each one adds
            // that unit's score below.
            HexBoard.AddNeighborHexes(hex, 1, surroundingHexes, swarmConnectionFilter);

            // Hex weight is the enemy weight plus the hot-zone value plus every adjacent enemy
            // unit's score; for example 2 + 1 + (3 + 4) gives 10.
            weight += AIBaseLogic.GetHexWeightForPlayer(hex, enemyID);
            weight += AIBaseLogic.HotZoneHeuristic(hex, enemyID);

            foreach (HexController surrondingHex in surroundingHexes)
            {
                weight += AIBaseLogic.GetHexScoreForUnit(surrondingHex.Data.CurrentUnit);
            }

            return weight;
        };

        // The sort computes each key once; the top three weights are then recomputed below instead
        // of being kept from the sort.
        List<HexController> orderedHexes = new
            List<HexController>(hexesToSelectFrom.OrderByDescending(getWeightFunc));

        float[] weights = new float[] 
        {
            getWeightFunc(orderedHexes[0]),
            getWeightFunc(orderedHexes[1]),
            getWeightFunc(orderedHexes[2])
        };
        HexController[] targetedHexes = new HexController[] { orderedHexes[0], orderedHexes[1], orderedHexes[2] };
        Target = targetedHexes;

        // Pick the top 3
        return (weights[0] + weights[1] + weights[2]);
    }
    public override bool CanLoreCardBePlayed()
    {
        if (!base.CanLoreCardBePlayed())
        {
            return false;
        }

        // Only the Attack and Mobility phases allow this card.
        if (!(GameController.Instance.CurrentPhase is PhaseAttack || GameController.Instance.CurrentPhase is PhaseMobility))
        {
            return false;
        }

        // A single free hex is enough here, although CalculateBestScore returns -1 when there are
        // fewer than three.
        return GetSelectableHexes().Count > 0;
    }
    #endregion Lore Card Methods


    #region LoreCardBase Overrides
    public override bool PlayCardLocalPlayer()
    {
        // Returns true once the base succeeds, even when the selection utility does not start.
        if(!base.PlayCardLocalPlayer())
        {
            return false;
        }

        // Kick off the utility
        _utility = GameController.Instance.gameObject.AddComponent<UtilitySelectHex>();
        // The selectable set is taken now, and the utility allows up to three picks from it.
        _utility.Initialize(GetSelectableHexes(), 3);
        _utility.SetInstructions(Localization.Get("UI_SelectEmptyHex"));
        // Handlers and the cast sound are attached only if the utility actually started.
        if (UtilityBase.TryStartUtility(_utility))
        {
            _utility.ItemSelected += OnUtilHexSelected;
            _utility.Confirm += OnUtilityComplete;

            AudioController.Play(SoundHookID.LorePower_Uthuk_SummonSwarm);
        }

        return true;
    }
    #endregion LoreCardBase Overrides
    public void ApplySwarmToHex(HexController hex)
    {
        if (hex == null)
        {
            DebugBehaviour.Log("Add - Unexpected target. Was expecting hexController");
            return;
        }
        // Adding the component is what places the swarm on the hex.
        hex.gameObject.AddComponent<TerrainSwarm>();
    }

    #region Networking
    public override IEnumerator CoroutinePlayNetCard(uint[] targetIDs)
    {
        // Get the hex we are targeting
        List<HexController> hexesToAffect = null;
        if (targetIDs != null)
        {
            // A length other than three is only logged; whatever hexes resolve are still used.
            if (targetIDs.Length != 3)
            {
                ConsoleNGUI.Log(string.Format("LoreCardSummonSwarm.PlayNetCard() - Unexpected array length detected. Found: {0}, Expected: {1}", targetIDs.Length, 3));
            }

            hexesToAffect = new List<HexController>(targetIDs.Length);
            for (int i = 0; i < targetIDs.Length; i++)
            {
                // Indices that do not resolve to a hex are dropped, so Target may hold fewer hexes
                // than were sent.
                HexController foundHex = HexBoard.GetHex(targetIDs[i]);
                if (foundHex != null)
                {
                    hexesToAffect.Add(foundHex);
                }
            }
        }
        Target = hexesToAffect;

        yield return PersistentGameObject.Instance.StartCoroutine(CoroutineEnemyLoreCardPlayed());
    }
    public override void RemoveLoreCardFromTarget(IModifierTarget target)
    {
        HexController toMod = target as HexController;
        // Targets that are not hexes are logged and ignored instead of being passed to the base
        // removal.
        if (toMod == null)
        {
            DebugBehaviour.Log("Remove - Unexpected target. Was expecting hexController");
            return;
        }

        base.RemoveLoreCardFromTarget(target);
    }
    #endregion Networking

    #region Utility
    /// <summary>
    /// Applies swarm AND plays any effects that are specific to this target (like SFX)
    /// </summary>
    private void OnUtilHexSelected(HexController targetedHex)
    {
        ApplySwarmToHex(targetedHex);
        AudioController.Play(SoundHookID.LorePower_Uthuk_SummonSwarmHex);
    }
    private void OnUtilityComplete(List<HexController> hexes)
    {
        // Swarms were already placed per pick in OnUtilHexSelected, so confirming only closes the
        // utility and reports the selection.
        _utility.Confirm -= OnUtilityComplete;
        _utility.EndUtility();

        // Send to Net
        uint[] hexIDs = new uint[hexes.Count];
        for (int i = 0; i < hexes.Count; i++)
        {
            // Indices keep the selection order, and the receiving side resolves them back through
            // HexBoard.GetHex.
            hexIDs[i] = HexBoard.GetNetIndex1D(hexes[i]);
        }

        CardComplete(hexIDs);
    }
    #endregion Utility

    #region Helper Methods
    private HashSet<HexController> GetSelectableHexes()
    {
        // A new set is built on every call, so the result is never null and reflects the board at
        // call time.
        HashSet<HexController> hexesToSelectFrom = new HashSet<HexController>();
        foreach (HexController h in HexBoard.GetAllHexes())
        {
            if (CanTargetHex(h))
            {
                hexesToSelectFrom.Add(h);
            }
        }
        return hexesToSelectFrom;
    }
    private bool CanTargetHex(HexController hex)
    {
        // A hex is selectable only if it exists, has no unit and carries no TerrainBase component.
        return (hex != null) && (hex.Data.CurrentUnit == null) && !FENVIBEXTools.HasComponent<TerrainBase>(hex);
    }
    #endregion
    #region Local Card Play


    /// <summary>
    /// Enemy has played a lore card against us.  Begin the process where we see the card
    /// been played and have an opportunity to block the effect.
    /// </summary>
    public override IEnumerator CoroutineEnemyLoreCardPlayed()
    {
        // Target Display
        if (Target != null)
        {
            List<Vector3> positions = new List<Vector3>(Target.Select(hex => hex.transform.position));
            // Frames every targeted hex for 3 seconds before the card is revealed.
            yield return PersistentGameObject.Instance.StartCoroutine(CameraController.Instance.CoroutineFrameBattlefield(positions, 3f));

            AudioController.Play(SoundHookID.LorePower_Uthuk_SummonSwarm);
        }


        // The base coroutine gives the chance to block; _wasCancelled reports the result.
        yield return PersistentGameObject.Instance.StartCoroutine(base.CoroutineEnemyLoreCardPlayed());
        // Cancelled by overrides
        if (_wasCancelled)
        {
            yield break;
        }


        yield return new WaitForSeconds(0.5f);

        if (Target != null)
        {
            // Target is enumerated twice, once to size the array and once to fill it, in the same
            // order.
            uint[] hexIDs = new uint[Target.Count()];
            int index = 0;

            foreach (HexController hex in Target)
            {
                ApplySwarmToHex(hex);
                hexIDs[index++] = HexBoard.GetNetIndex1D(hex);
            }

            AudioController.Play(SoundHookID.LorePower_Uthuk_SummonSwarmHex);

            // Reports the indices of the hexes that just received swarms.
            CardComplete(hexIDs);
            yield return new WaitForSeconds(0.5f);
        }

    }
    #endregion
}

/*
 * Runs the Bandit King as a computer-moved target that the assassination-defend base has already
 * located. InitializeWinCondition takes the base's _assassinationTarget as the king, locks out
 * player orders and adds the Unbound ability. Each command phase activates him, asks the AI for a
 * destination and previews it. The end of the command phase syncs him back, and the move phase
 * moves him. During mobility, GetHexWeight shifts the base weight toward forest and away from
 * opponents.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

public class WinCondition8ADefense : WinConditionAssassinationDefend
{
    private UnitController _banditKing;
    private HexController _hexToMoveTo;

    // Cache for speed
    private IList<HexController> _sharedSurroundingHexCollection;

    public WinCondition8ADefense(XElement element)
        : base(element)
    {
    }

    public override string BossActivationTexture
    {
        get { return "Boss_Bandit_King"; }
    }

    public override void InitializeWinCondition(PlayerController player, PlayerController opponent)
    {
        base.InitializeWinCondition(player, opponent);
        // The base sets _assassinationTarget only when scoreboard data exists, so a missing
        // scoreboard also leaves the king null here.
        _banditKing = _assassinationTarget;
        // Created before the null check, so GetHexWeight has a list to clear even when there is no
        // king.
        _sharedSurroundingHexCollection = new List<HexController>();

        if (_banditKing == null)
        {
            DebugBehaviour.LogError("Unable to locate Bandit King");
            return;
        }

        _banditKing.UnitData.IsOrderable = false;
        _banditKing.UnitView.SetHealthPips(false);
        NGUITools.AddMissingComponent<UnitAbilityUnbound>(_banditKing.gameObject);
    }

    public override float GetHexWeight(HexController hex)
    {
        if (hex == null) { return base.GetHexWeight(hex); }

        float weight = base.GetHexWeight(hex);

        if (GameController.Instance.CurrentPhase is PhaseMobility)
        {
            // Prefer hexes with a bonus for forest
            if (hex.HasComponent<TerrainForest>())
            {
                weight += 10;
            }

            _sharedSurroundingHexCollection.Clear();
            HexBoard.AddNeighborHexes(
                hex, 1, _sharedSurroundingHexCollection,
                neighborHex => (
                neighborHex != null &&
                WinConditionBase.ContainsUnitWithPlayerId(neighborHex, _opponent.Data.ID)));

            // Subtracts 2 for each adjacent hex holding an opponent unit. For example, a base
            // weight of 4 on a forest hex with 3 such neighbours gives 4 + 10 - 2*3 = 8.
            weight -= 2 * _sharedSurroundingHexCollection.Count;
        }

        return weight;
    }

    public override IEnumerator CoroutineBeginCommandPhaseLogic()
    {
        if (_banditKing == null)
        {
            yield break;
        }

        _hexToMoveTo = null;

        yield return PersistentGameObject.Instance.StartCoroutine(CoroutineActivateSpecialUnit(_banditKing));


        yield return PersistentGameObject.Instance.StartCoroutine(
            CoroutineGetBestUnit(
            new List<UnitController>() { _banditKing }, null,
            orders =>
            {
                // When no orders come back, the callback leaves _hexToMoveTo null, and the check
                // below reports it.
                if (orders != null)
                {
                    _hexToMoveTo = orders.HexToMoveTo;
                }
            }));

        if (_hexToMoveTo == null)
        {
            DebugBehaviour.LogWarning("Unable to find hex for the Bandit King to move to");
            yield break;
        }

        // Previews the king on the destination; CoroutineEndCommandPhaseLogic syncs him back to
        // TurnStartHex.
        _banditKing.SyncToHex(_hexToMoveTo);
    }

    public override IEnumerator CoroutineEndCommandPhaseLogic()
    {
        if (_banditKing == null)
        {
            yield break;
        }

        _banditKing.SyncToHex(_banditKing.TurnStartHex);  // snap back to where we started
    }

    public override IEnumerator CoroutineBeginMovePhaseLogic()
    {
        yield return PersistentGameObject.Instance.StartCoroutine(
            CoroutineMovePlannedNPC(_banditKing, _hexToMoveTo));
    }

    public override IEnumerator CoroutineEndMovePhaseLogic()
    {
        // Only a missing destination re-runs the begin step, and then with a null target.
        if (_hexToMoveTo != null)
        {
            yield break;
        }

        yield return PersistentGameObject.Instance.StartCoroutine(CoroutineBeginMovePhaseLogic());
    }
}

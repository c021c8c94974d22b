/*
 * Drives the computer-run Blood Sister in a defend mission, on top of the assassination-defend
 * rules. InitializeWinCondition finds her among the player's units, makes her unorderable and
 * gives her the Unbound and Blood Siphon abilities. Each command phase then activates her, runs
 * the siphon, asks the AI for her best order and syncs her to the chosen hex. The end of the
 * command phase syncs her back to her turn-start hex, and the move phase moves her toward the
 * destination kept in _hexBloodSisterIsMovingTo. During mobility, GetHexWeight scores hexes by
 * their friendly and open neighbours.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;

public class WinCondition12ADefense : WinConditionAssassinationDefend
{
    private UnitController _bloodSister;
    /// <summary>
    /// Planned destination from the latest command phase. It is reset to null when that phase
    /// starts, so null afterwards means no order was found.
    /// </summary>
    private HexController _hexBloodSisterIsMovingTo;

    /// <summary>
    /// GetHexWeight clears and refills this one list on each call instead of allocating a new one.
    /// It is created in InitializeWinCondition, which must run first.
    /// </summary>
    private IList<HexController> _sharedSurroundingHexCollection;

    public WinCondition12ADefense(XElement xmlParent)
        : base(xmlParent)
    {
    }

    public override string BossActivationTexture
    {
        get { return "Boss_Uthuk_BloodSister"; }
    }

    public override void InitializeWinCondition(PlayerController player, PlayerController opponent)
    {
        _sharedSurroundingHexCollection = new List<HexController>();
        // Uses the player parameter and picks the first hex that holds one of that player's units
        // of type Uthuk_BloodSister.
        HexController bloodSisterHex =
            HexBoard.GetAllHexes().FirstOrDefault(
                hex =>
                hex != null && ContainsUnitWithPlayerId(hex, player.Data.ID) &&
                    hex.Data.CurrentUnit.UnitData.UnitID == UnitData.UnitType.Uthuk_BloodSister);
        if (bloodSisterHex != null)
        {
            _bloodSister = bloodSisterHex.Data.CurrentUnit;
            _bloodSister.UnitData.IsOrderable = false;
            _bloodSister.UnitView.SetHealthPips(false);

            // AddMissingComponent adds each ability only if the object lacks it, so repeated setup
            // does not stack components.
            NGUITools.AddMissingComponent<UnitAbilityUnbound>(_bloodSister.gameObject);
            NGUITools.AddMissingComponent<UnitAbilityBloodSiphon>(_bloodSister.gameObject);
        }

        if (_bloodSister == null)
        {
            DebugBehaviour.LogError("Unable to locate Blood Sister unit");
        }

        // Base setup runs only after the Blood Sister has been configured.
        base.InitializeWinCondition(player, opponent);
    }

    public override float GetHexWeight(HexController hex)
    {
        if (GameController.Instance.CurrentPhase is PhaseMobility)
        {
            _sharedSurroundingHexCollection.Clear();
            // Collects adjacent hexes, leaving out the hex itself, the Blood Sister's own hex and
            // any hex with an opponent unit. The filter reads _bloodSister.CurrentHex, so this
            // branch relies on her having been found.
            HexBoard.AddNeighborHexes(
                hex, 1, _sharedSurroundingHexCollection,
                neighborHex => (
                neighborHex != null &&
                neighborHex != hex &&
                neighborHex != _bloodSister.CurrentHex &&
                !ContainsUnitWithPlayerId(neighborHex, _opponent.Data.ID)));

            int alliedHexes = 0;
            int emptyHexes = 0;

            foreach (HexController neighbor in _sharedSurroundingHexCollection)
            {
                if (ContainsUnitWithPlayerId(neighbor, _player.Data.ID))
                {
                    alliedHexes++;
                }
                else
                {
                    // Any remaining neighbour without a player unit counts as open.
                    emptyHexes++;
                }
            }

            // An allied neighbour weighs twice as much as an open one. For example, 2 allied and 3
            // open neighbours give 10*2 + 5*3 = 35.
            return 10 * alliedHexes + 5 * emptyHexes;
        }
        else { return base.GetHexWeight(hex); }
    }

    public override IEnumerator CoroutineBeginCommandPhaseLogic()
    {
        if (_bloodSister == null)
        {
            yield break;
        }

        _hexBloodSisterIsMovingTo = null;

        // Order matters here: activation, then the siphon, then order planning, each awaited
        // before the next starts.
        yield return PersistentGameObject.Instance.StartCoroutine(CoroutineActivateSpecialUnit(_bloodSister));

        UnitAbilityBloodSiphon bloodSiphonAbility = _bloodSister.GetComponent<UnitAbilityBloodSiphon>();
        if (bloodSiphonAbility != null)
        {
            yield return PersistentGameObject.Instance.StartCoroutine(bloodSiphonAbility.CoroutinePerformSiphon());
        }

        AIOrders.UnitOrderAI bloodSisterOrders = null;
        yield return PersistentGameObject.Instance.StartCoroutine(
        CoroutineGetBestUnit(
            new List<UnitController>() { _bloodSister }, null,
            (order) =>
            {
                bloodSisterOrders = order;
            }));
        if (bloodSisterOrders == null)
        {
            DebugBehaviour.LogWarning("Unable to find orders for Blood Sister");
            yield break;
        }

        _hexBloodSisterIsMovingTo = bloodSisterOrders.HexToMoveTo;
        // Previews her on the planned hex during the command phase. CoroutineEndCommandPhaseLogic
        // returns her to TurnStartHex before the real move.
        _bloodSister.SyncToHex(_hexBloodSisterIsMovingTo);
    }

    public override IEnumerator CoroutineEndCommandPhaseLogic()
    {
        if (_bloodSister == null)
        {
            yield break;
        }

        _bloodSister.SyncToHex(_bloodSister.TurnStartHex);  // snap back to where we started
    }

    public override IEnumerator CoroutineBeginMovePhaseLogic()
    {
        yield return PersistentGameObject.Instance.StartCoroutine( CoroutineMovePlannedNPC(_bloodSister, _hexBloodSisterIsMovingTo));
    }

    public override IEnumerator CoroutineEndMovePhaseLogic()
    {
        // With a planned hex, the begin step has already handled the move. With none, the begin
        // step runs again with a null destination.
        if (_hexBloodSisterIsMovingTo != null)
        {
            yield break;
        }

        yield return PersistentGameObject.Instance.StartCoroutine(CoroutineBeginMovePhaseLogic());
    }
}

/*
 * Runs Ravos as a computer-moved unit on top of the assassination-defend rules and keeps every
 * other attacker away from the livestock. InitializeWinCondition finds Ravos among the player's
 * units, locks out player orders, adds Unbound and switches his animation to the portal death when
 * his view supports it. The command, end-command and move phases plan, preview, reset and carry
 * out his move in that order. IsRavosValid makes each phase skip its work when Ravos was not
 * found.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

public class WinCondition8BOffense : WinConditionAssassinationDefend
{

    private UnitController _ravos;
    private HexController _hexToMoveTo;

    public WinCondition8BOffense(XElement xmlElement)
        : base(xmlElement)
    {
    }

    public override string BossActivationTexture
    {
        get { return "Boss_Uthuk_Ravos"; }
    }

    public override void InitializeWinCondition(PlayerController player, PlayerController opponent)
    {
        base.InitializeWinCondition(player, opponent);

        HexController ravosHex =
            HexBoard.GetAllHexes().FirstOrDefault(
                hex =>
                hex != null && ContainsUnitWithPlayerId(hex, player.Data.ID) &&
                hex.Data.CurrentUnit.UnitData.UnitID == UnitData.UnitType.Uthuk_Ravos);
        if (ravosHex == null)
        {
            DebugBehaviour.LogError("Unable to load Ravos");
            return;
        }

        _ravos = ravosHex.Data.CurrentUnit;
        _ravos.UnitData.IsOrderable = false;
        _ravos.UnitView.SetHealthPips(false);
        NGUITools.AddMissingComponent<UnitAbilityUnbound>(_ravos.gameObject);

        // Both casts use as, so a view or model of another type simply skips the flag.
        UnitViewSingle viewSingle = _ravos.UnitView as UnitViewSingle;
        if (viewSingle != null)
        {
            RavosSingleAnimController anim = viewSingle.SingleModel as RavosSingleAnimController;
            if (anim != null)
            {
                anim.IsPortalDeath = true;
            }
        }
    }

    /// <summary>
    /// Ravos keeps the base result. Any other attacker is refused against Daqan pigs and sheep, and
    /// a refusal from the base stays a refusal.
    /// </summary>
    public override bool CanUnitAttackDefender(UnitController attacker, UnitController defender)
    {
        bool canAttack = base.CanUnitAttackDefender(attacker, defender);
        if (canAttack && attacker != _ravos)
        {
            if (defender.UnitData.UnitID == UnitData.UnitType.Daqan_Livestock_Pig ||
                defender.UnitData.UnitID == UnitData.UnitType.Daqan_Livestock_Sheep)
            {
                return false;
            }
        }
        return canAttack;
    }

    public override IEnumerator CoroutineBeginCommandPhaseLogic()
    {
        // Cleared before the validity check, so a missing Ravos never leaves an old destination
        // behind.
        _hexToMoveTo = null;
        if (!IsRavosValid())
        {
            yield break;
        }

        yield return PersistentGameObject.Instance.StartCoroutine(CoroutineActivateSpecialUnit(_ravos));

        _hexToMoveTo = null;
        AIOrders.UnitOrderAI ravosOrders = null;
        yield return PersistentGameObject.Instance.StartCoroutine(
            CoroutineGetBestUnit(
                new List<UnitController>() { _ravos }, null,
                order =>
                {
                    ravosOrders = order;
                }));

        if (ravosOrders == null)
        {
            DebugBehaviour.LogWarning("Unable to find orders for Ravos");
            yield break;
        }

        _hexToMoveTo = ravosOrders.HexToMoveTo;
        // Previews the move during the command phase; CoroutineEndCommandPhaseLogic syncs him back
        // to TurnStartHex.
        _ravos.SyncToHex(_hexToMoveTo);
    }

    public override IEnumerator CoroutineEndCommandPhaseLogic()
    {
        if (!IsRavosValid())
        {
            yield break;
        }

        _ravos.SyncToHex(_ravos.TurnStartHex);  // snap back to where we started
    }     

    public override IEnumerator CoroutineBeginMovePhaseLogic()
    {
        if (!IsRavosValid())
        {
            yield break;
        }

        yield return PersistentGameObject.Instance.StartCoroutine(
            CoroutineMovePlannedNPC(_ravos, _hexToMoveTo));
    }

    public override IEnumerator CoroutineEndMovePhaseLogic()
    {
        if (!IsRavosValid())
        {
            yield break;
        }

        // With a plan, the begin step has already run. Only a missing plan repeats it, with a null
        // destination.
        if (_hexToMoveTo != null)
        {
            yield break;
        }

        yield return PersistentGameObject.Instance.StartCoroutine(CoroutineBeginMovePhaseLogic());
    }

    private bool IsRavosValid()
    {
        return _ravos != null;
    }
}

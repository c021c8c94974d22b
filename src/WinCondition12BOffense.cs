/*
 * Runs the Ravos boss as a computer-moved unit in a destroy-hexes mission and ties the player's
 * score to his hit points. InitializeWinCondition finds Ravos among the player's units, locks out
 * player orders, hooks his health and destruction events and caches the scene's Gatehouse. Each
 * command phase activates him, plans his move through the AI and previews it. The end of the
 * command phase syncs him back, and the move phase carries out the plan. Razing a building here
 * always plays the gate destruction sequence against the cached Gatehouse.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;
using UnityEngine;

public class WinCondition12BOffense : WinConditionDestroyHexes
{
    private UnitController _ravos;
    private HexController _ravosMoveHex;
    private Gatehouse _gatehouse;

    public WinCondition12BOffense(XElement xmlParent)
        : base(xmlParent)
    {
    }

    public override string BossActivationTexture
    {
        get { return "Boss_Uthuk_Ravos"; }
    }

    public override void InitializeWinCondition(PlayerController player, PlayerController opponent)
    {
        // Base setup runs first, and the early return below leaves it in place even when Ravos is
        // missing.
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
        // IsNPC is cleared here along with IsOrderable, so Ravos is neither orderable by the
        // player nor flagged as an NPC.
        _ravos.UnitData.IsNPC = false;
        _ravos.UnitView.SetHealthPips(false);
        NGUITools.AddMissingComponent<UnitAbilityUnbound>(_ravos.gameObject);

        if (_scoreboardData != null && _ravos != null && _ravos != null)
        {
            // The pip count equals Ravos's MaxHP and the score tracks his CurrentHP. For example,
            // a 6-HP Ravos at 4 HP shows a score of 4 against 6 pips.
            _scoreboardData.NumPips = _ravos.UnitData.MaxHP;
            _ravos.UnitHealthChanged += OnTargetHealthChanged;
            _ravos.UnitWillBeDestroyed += OnTargetWillBeDestroyed;
            // Called once directly so the score matches his health before any change event fires.
            OnTargetHealthChanged(_ravos);
        }

        // Unity's FindObjectOfType returns the first active Gatehouse it finds, or null if there
        // is none.
        _gatehouse = Object.FindObjectOfType<Gatehouse>();
    }

    public override IEnumerator CoroutineBeginCommandPhaseLogic()
    {
        if (_ravos == null)
        {
            yield break;
        }

        yield return PersistentGameObject.Instance.StartCoroutine(CoroutineActivateSpecialUnit(_ravos));

        // Cleared before planning so that a failed plan leaves no destination from an earlier
        // turn.
        _ravosMoveHex = null;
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

        _ravosMoveHex = ravosOrders.HexToMoveTo;
        _ravos.SyncToHex(_ravosMoveHex);
    }

    public override IEnumerator CoroutineEndCommandPhaseLogic()
    {
        if (_ravos == null)
        {
            yield break;
        }

        // Undoes the command-phase preview so the move phase starts from TurnStartHex.
        _ravos.SyncToHex(_ravos.TurnStartHex);
    }

    public override IEnumerator CoroutineBeginMovePhaseLogic()
    {
        yield return PersistentGameObject.Instance.StartCoroutine(
            CoroutineMovePlannedNPC(_ravos, _ravosMoveHex));
    }

    public override IEnumerator CoroutineEndMovePhaseLogic()
    {
        // Only a missing plan re-runs the begin step, and then with a null destination.
        if (_ravosMoveHex != null)
        {
            yield break;
        }

        yield return PersistentGameObject.Instance.StartCoroutine(CoroutineBeginMovePhaseLogic());
    }

    protected override IEnumerator CoroutineRazeBuilding(HexController hex)
    {
        // The hex is recorded as dead before the destruction animation starts.
        _deadBuildingHexes.Add(hex);
        yield return PersistentGameObject.Instance.StartCoroutine(CoroutineRazeGate(hex, _gatehouse));
    }

    /// <summary>
    /// Static, so it can run without an instance; it runs its steps through PersistentGameObject.
    /// </summary>
    public static IEnumerator CoroutineRazeGate(HexController hex, Gatehouse gatehouse)
    {
        // Input stays disabled for the whole sequence and is restored only at its end.
        InteractionManager.Instance.SetInputEnabled(false);

        yield return PersistentGameObject.Instance.StartCoroutine(CoroutineRazeImportantBuilding(hex, gatehouse,
                                                                                                SoundHookID.
                                                                                                    Building_GateExplodes));

        // Six fading shakes, from .2 down to .01 and each .5 s long, are spaced by five 0.5 s
        // waits and one 1.0 s wait, about 3.5 s after the explosion.
        CameraController.Instance.ShakeCamera(.2f, .5f);
        yield return new WaitForSeconds(0.5f);

        CameraController.Instance.ShakeCamera(.12f, .5f);
        yield return new WaitForSeconds(0.5f);

        CameraController.Instance.ShakeCamera(.08f, .5f);
        yield return new WaitForSeconds(0.5f);

        CameraController.Instance.ShakeCamera(.05f, .5f);
        yield return new WaitForSeconds(0.5f);

        CameraController.Instance.ShakeCamera(.02f, .5f);
        yield return new WaitForSeconds(0.5f);

        CameraController.Instance.ShakeCamera(.01f, .5f);
        yield return new WaitForSeconds(1.0f);

        InteractionManager.Instance.SetInputEnabled(true);
    }

    protected void OnTargetHealthChanged(UnitController unit)
    {
        // Ignores the unit argument and always reads Ravos's current HP.
        _player.Data.Score = _ravos.UnitData.CurrentHP;
        GameUIManager.Instance.UpdateScoreForPlayer(_player);
    }

    protected void OnTargetWillBeDestroyed(UnitController unit)
    {
        // Detaches both handlers so the destroyed unit no longer drives the score.
        _ravos.UnitHealthChanged -= OnTargetHealthChanged;
        _ravos.UnitWillBeDestroyed -= OnTargetWillBeDestroyed;
    }
}

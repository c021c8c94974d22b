using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Phase class that represents deployment phase
/// </summary>
public partial class PhaseDeployment : PhaseBase
{
    private const string kNameLocKey = "UI_PhaseName_Deployment";
    
    /// <summary>
    /// The hardcoded zoom level during battlefield showcase mode
    /// </summary>
    public const float kShowcaseZoomLevel = 0.3f;

    /// <summary>
    /// Speed at which the showcase camera pans
    /// </summary>
    public const int kRotationSpeed = 3;

    [SerializeField]
    private PlayerController _deployingPlayer;

    private PlayerArmyUnit _curSelectedArmyUnit = null;
    private int _maxMusterPoints;
    private int _ptsMustered;
    /// <summary>
    /// Starts at int.MaxValue, so until it is lowered the "cannot afford more" test is true
    /// whenever any points are mustered.
    /// </summary>
    private int _cheapestUnit = int.MaxValue;

    private static int _unitIDGenerator = 0;

    private List<PlayerArmyUnit> _curPlayerArmy = null;
    private Dictionary<UnitData.UnitType, UnitController> _tempUnits = new Dictionary<UnitData.UnitType, UnitController>();
    private IEnumerator _cameraOrbitAnimation;
    private bool _isShowcasing = false;
    private bool _deployedHeroUnit = false;
    private bool _hasDeployed = false;
    private GameObject _deploymentEffects = null;
    private CampaignData _campaign = null;

    private static HashSet<HexController> _usedHexes = new HashSet<HexController>();

    public override string PhaseSpriteIcon { get { return "PhaseLore"; } }

    void Awake()
    {
        _phaseName = Localization.Get(kNameLocKey);
    }

    public static string GenerateUnitGameObjectName(UnitData.UnitType typeID)
    {
        // The counter is static and post-incremented, so names stay unique across phases and
        // players; the first unit of type T gets "T(0)", the next unit of any type "(1)".
        return string.Format("{0}({1})", typeID.ToString(), _unitIDGenerator++);
    }

    public override void BeginPhase()
    {
        base.BeginPhase();
        // The used-hex set is static and outlives this instance, so it must be emptied before any
        // unit is placed this phase.
        _usedHexes.Clear();
        _deployingPlayer = _gameController.LocalPlayer;
        _curPlayerArmy = _deployingPlayer.DeployableUnits;

        RegisterEvents();

        AIBeginPhase();

        _campaign = (PersistentGameObject.Instance.GetComponent<CampaignData>());

        if (!_deployingPlayer.IsAI)
        {
            StartCoroutine(CoroutinePreviewSequence());
        }
    }

    public static HashSet<HexController> GetDeployableHexesForUnit(UnitController unitToPlace)
    {
        return HexBoard.GetHexes(delegate(HexController hex)
        {
            if (hex == null)
            {
                return false;
            }
            return CanUnitDeployOnHex(unitToPlace, hex);
        });
    }

    public static HashSet<HexController> GetAllDeployableHexesForPlayer(int playerID)
    {
        return HexBoard.GetHexes(delegate(HexController hex)
        {
            if (hex == null)
            {
                return false;
            }

            MissionHexDeployable missionHex = hex.GetComponent<MissionHexDeployable>();
            if (missionHex == null)
            {
                return false;
            }

            return missionHex.PlayerID == playerID;
        });
    }

    public static bool CanUnitDeployOnHex(UnitController unit, HexController hex)
    {
        if (hex == null || unit == null)
        {
            return false;
        }

        // _usedHexes is static and shared by every deploying player, so a hex taken by either side
        // stays blocked until BeginPhase or cleanup clears the set.
        if (_usedHexes.Contains(hex))
        {
            return false;
        }
        MissionHexDeployable missionHex = hex.GetComponent<MissionHexDeployable>();
        if (missionHex == null)
        {
            return false;
        }

        // A hex qualifies only if this phase has not already filled it, it carries a
        // MissionHexDeployable, the unit can occupy it, and the hex's player matches the unit's
        // owner.
        return unit.CanOccupy(hex) && missionHex.PlayerID == unit.UnitData.PlayerID;
    }

    protected override void OnCommit()
    {
        base.OnCommit();
        PersistentGameObject.Instance.StartCoroutine(CoroutineCleanupPhase());
    }

    IEnumerator CoroutineHideDeployedUnits(int playerId)
    {
        PlayerController player = _gameController.GetPlayerForID(playerId);

        if (player == null)
        {
            yield break;
        }

        HashSet<UnitController> unitsForPlayer = UnitManager.FindUnits(delegate(UnitController unit)
            {
                return (unit.UnitData.PlayerID == player.Data.ID) && (unit.CurrentHex != null);
            });

        if (unitsForPlayer == null)
        {
            yield break;
        }
        // Units are hidden before the effect is spawned so the opponent never sees them standing
        // on the board.
        foreach (UnitController unit in unitsForPlayer)
        {
            unit.gameObject.SetActive(false);
        }
        yield return null;

        Vector3 offset = new Vector3(0, 300, 0);
        // The template effect is made far above the board and disabled; each unit gets an
        // instantiated copy at its own position, one per frame.
        EffectBase originalEffect = EffectFactory.Create(EffectType.UthukSummon, offset, player.Data.Faction);
        originalEffect.gameObject.SetActive(false);

        yield return null;

        GameObject clone = null;
        EffectBase effectClone = null;
        foreach (UnitController unit in unitsForPlayer)
        {
            clone = (GameObject)Object.Instantiate(originalEffect.gameObject, unit.transform.position, originalEffect.transform.rotation);
            clone.gameObject.SetActive(true);
            effectClone = clone.GetComponent<EffectBase>();
            unit.AddSpawnEffect(effectClone, player.Data.TintColor);

            yield return null;
        }

        // The template is destroyed only after every clone has been made from it.
        Destroy(originalEffect.gameObject);
    }

    IEnumerator CoroutineSwitchSides(PlayerController newDeployingPlayer)
    {
        GameController.Instance.DeselectCurrentUnit(true);
        // Started without waiting, so the outgoing player's units are hidden over later frames
        // while the new player's army is already active.
        StartCoroutine(CoroutineHideDeployedUnits(_deployingPlayer.Data.ID));

        _deployingPlayer = newDeployingPlayer;
        _curPlayerArmy = _deployingPlayer.DeployableUnits;
        // The hero limit is kept per deploying player, so it resets when sides switch.
        _deployedHeroUnit = false;

        yield return null;
    }

    protected override void RegisterEvents()
    {
        base.RegisterEvents();
        _gameUI.DeploymentArea.ArmyUnitSelected += OnUnitArmyTypeSelected;
        _gameUI.DeploymentArea.FinishDeployment += OnPhaseAdvanceTapped;
    }

    protected override void UnregisterEvents()
    {
        base.UnregisterEvents();
        _gameUI.DeploymentArea.ArmyUnitSelected -= OnUnitArmyTypeSelected;
        _gameUI.DeploymentArea.FinishDeployment -= OnPhaseAdvanceTapped;
    }

    protected override float GetPhaseProgressPercent()
    {
        // With _maxMusterPoints at zero this divides by zero in float and yields NaN or infinity
        // rather than throwing.
        return (float)_ptsMustered / (float)_maxMusterPoints;
    }

    public override void UpdatePhaseProgress()
    {
        _gameUI.PhaseArea.SetAdvancePhaseGlowActive(false);

        if (_ptsMustered > 0)
        {
            _gameUI.PhaseArea.SetAdvanceButtonGraphic("PhaseAdvance/PhaseAdvance_Start");

            // If the player has deployed the max number of points or
            // there is not enough gold to buy any more units
            if (_ptsMustered == _maxMusterPoints || (_maxMusterPoints - _ptsMustered) < _cheapestUnit)
            {
                _gameUI.PhaseArea.SetAdvancePhaseGlowActive(true);
            }
        }
        else
        {
            _gameUI.PhaseArea.SetAdvanceButtonGraphic("PhaseAdvance/PhaseAdvance_Disabled");
        }
    }

    protected override void OnPhaseAdvanceTapped()
    {
        base.OnPhaseAdvanceTapped();
        // Advancing is ignored until at least one point is mustered, so a player with nothing
        // deployed cannot leave the phase.
        if (_ptsMustered > 0)
        {
            if (_isShowcasing == true)
            {
            	// Go to lore phase
                OnCommit();
            }
            else
            {
            	// If pass and play, start deploying opponents units
            	if (_gameController.CurrentMission.IsPassAndPlay == true)
            	{
            		StartCoroutine(CoroutineOnPhaseAdvanceTapped());
            	}
                else
            	{
            		StartCoroutine(CoroutineEnterShowcaseMode());					
            	}
            }
        }
    }

    IEnumerator CoroutineOnPhaseAdvanceTapped()
    {
        // Switch to other player
        PlayerController otherPlayer = GameController.Instance.GetEnemyToPlayer(_deployingPlayer);
        yield return StartCoroutine(CoroutineSwitchSides(otherPlayer));
        _gameUI.DeploymentArea.Hide();
        
        // In pass and play the first tap hands deployment to the second player; the second tap,
        // with _hasDeployed already set, goes to showcase.
        if (_hasDeployed == false)
        {
        	// Start deployment for other player, but only if first time
        	_hasDeployed = true;
        	StartCoroutine(CoroutineStartDeployment());
        }
        else
        	// Enter showcase after deploying other player
        {
        	StartCoroutine(CoroutineEnterShowcaseMode());        	
        }
    }

    protected override void OnSelectedHex(HexController hex)
    {
        // Dont allow selection of hexes or units while showcasing deployments
        if (_isShowcasing == true)
        {
            return;
        }

        // Super class does hex board clearing
        base.OnSelectedHex(hex);

        // If we clicked on a unit that is not destroying itself and it is owned
        // by the player that is currently deploying, switch that unit to a selected
        // state and bail out of OnSelectedHex, since it is now redundant to click
        // on the hex directly beneath a deployed unit
        // This fixes the "squeak under" behavior where units that are destroying
        // themselves are still the current unit on a hex
        if (hex.Data.CurrentUnit != null &&
            hex.Data.CurrentUnit.UnitData.PlayerID == _deployingPlayer.Data.ID &&
            !hex.Data.CurrentUnit.IsDestroying)
        {
            OnSelectedUnit(hex.Data.CurrentUnit);
            return;
        }

        if (_curSelectedArmyUnit == null)
        {
            return;
        }
        
        // Assumes _tempUnits already holds a unit for every selectable army type; a missing key
        // throws here.
        UnitController unitToPlace = _tempUnits[_curSelectedArmyUnit.Type];

        if (!CanUnitDeployOnHex(unitToPlace, hex))
        {
            return;
        }

        // If the user is trying to deploy a unit that they cannot afford
        if (_curSelectedArmyUnit.Cost > (_maxMusterPoints - _ptsMustered))
        {
            _gameUI.DeploymentArea.dialogDeployWarning.ShowDialogUnitOverMaxDeployment(_ptsMustered, _maxMusterPoints, _curSelectedArmyUnit.Cost);
        }
        // If the user is trying to deploy this unit but they dont any quantity of it left
        else if (_curSelectedArmyUnit.Qty <= 0)
        {
            _gameUI.DeploymentArea.dialogDeployWarning.ShowDialogNoQuantity(unitToPlace.UnitData.NameLocalized);
        }
        // If the user has already deployed a hero unit and they are trying to deploy another hero unit
        else if (_deployedHeroUnit == true && UnitData.IsHeroUnit(_curSelectedArmyUnit.Type))
        {
            _gameUI.DeploymentArea.dialogDeployWarning.ShowDialogHeroLimitReached();
        }
        else
        {
            DeployNewUnit(_curSelectedArmyUnit.Type, hex);
            AudioController.Play(SoundHookID.Deployment_Tap_Deploy_Unit);
        }
    }

    protected override void OnSelectedUnit(UnitController unit)
    {
        if (_isShowcasing == true)
        {
            return;
        }

        // Tapping your own non-NPC unit whose type is in the current army takes it back; anything
        // else is only selected.
        if (!unit.UnitData.IsNPC && FindUnitFromArmy(unit.UnitData.UnitID) != null)
        {
            AudioController.Play(SoundHookID.UI_Button);
            // Marked at once so taps during the removal coroutine do not pick the same unit again.
            unit.IsDestroying = true;
            StartCoroutine(CoroutineReturnUnit(unit));
        }
        else
        {
            _gameController.SelectUnit(unit);
            HexBoard.ClearHighlights();
            ShowDeployableHexes();
        }
    }

    protected override void OnSelectNothing()
    {
        if (_isShowcasing == true)
        {
            return;
        }

        base.OnSelectNothing();
        _gameController.DeselectCurrentUnit(true);
        ShowDeployableHexes();
    }

    protected override void AIBeginPhase()
    {
        StartCoroutine(CoroutineAIBeginPhase());
    }

    protected override void NetPhaseDone()
    {
    }

    IEnumerator CoroutineAIBeginPhase()
    {
        // Deploy all units for the current player
        yield return StartCoroutine(CoroutineDeployAIUnits(GameController.Instance.CurrentPlayer));
        // Both the current and next player go through this; CoroutineDeployAIUnits does nothing
        // for a human player.
        yield return StartCoroutine(CoroutineDeployAIUnits(GameController.Instance.GetNextPlayer()));


        // If there are no other human players, skip the deployment phase
        if (GameController.Instance.AIvsAI)
        {
            // With no human player nobody taps advance, so the phase commits by itself.
            OnCommit();
        }
    }

    IEnumerator CoroutineDeployAIUnits(PlayerController player)
    {
        int pointsToMuster = 0;
        if (player.IsAI)
        {
            pointsToMuster = player.Data.MaxDeploymentLimit;

            // Deploy a hidden army of units
            yield return StartCoroutine(AIDeploymentPhaseLogic.CoroutineDeployHiddenArmy(
                player.DeployableUnits,
                GetAllDeployableHexesForPlayer(player.Data.ID),
                player.Data.Faction,
                player.Data.ID,
                pointsToMuster,
                this._gameController.CurrentMission.
                    GetWinConditionForPlayerID(player.Data.ID).UnitDeploymentWeights));
        }
    }

    /// <summary>
    /// Both handlers detach the confirm handler so one confirmation commits once and a later dialog
    /// cannot commit again.
    /// </summary>
    private void OnUserConfirmForceProceed()
    {
        _gameUI.DeploymentArea.dialogDeployWarning.Confirm -= OnUserConfirmForceProceed;
        OnCommit();
    }

    private void OnUserCancelForceProceed()
    {
        _gameUI.DeploymentArea.dialogDeployWarning.Confirm -= OnUserConfirmForceProceed;
    }

    private void OnEnterTacticalCameraView()
    {

    }

    private void OnEnterBattlefieldCameraView()
    {

    }

    private IEnumerator CoroutinePreviewSequence()
    {
        // Camera input stays blocked for the whole intro and is released only just before
        // deployment starts.
        CameraController.Instance.BlockInput = true;
        
        // Hide HUD
        _gameUI.DeploymentArea.gameObject.SetActive(false);
        _gameUI.LoreArea.SetVisible(false);
        _gameUI.PhaseArea.SetAdvanceButtonVisible(false);
        _gameUI.PhaseArea.SetPhaseIconsVisible(false);
        _gameUI.SetBottomEdgeVisible(false);
        _gameUI.EnemyArea.HideImmediate();
        _gameUI.PlayerArea.HideImmediate();
        _gameUI.SelectionArea.SetVisible(false);

        // Wait for other player
        yield return StartCoroutine(CoroutineWaitForOtherPlayer());

        // Start timer
        GameController.Instance.StartHeartbeatTimer();
        NetworkMessageController.SendMessage(
            new NetMessageTimer(_deployingPlayer.Data.ID, true),
            true
            );
        _deployingPlayer.Timer.StartTimer();
        _networkPhaseDone = false;

        // Start camera showcase

        _cameraOrbitAnimation = CameraController.Instance.CoroutineOrbitCamera(kRotationSpeed);

        if (HexBoard.IsPresent)
        {
            yield return StartCoroutine(CameraController.Instance.CoroutineAnimateFocusWorldPositionTo(HexBoard.BoardView.Center.position, kShowcaseZoomLevel, 0.2f));
        }
        StartCoroutine(_cameraOrbitAnimation);

        TransitionController.Instance.HideTransition(1f);
        // Waits for the transition to be fully gone before music and the mission overlay begin.
        while (TransitionController.Instance.Visible)
        {
            yield return null;
        }




        switch (PersistentGameObject.Instance.ActiveMission)
        {
            case Mission.TypeID.Campaign1:
                AudioController.PlayAmbientTrack("11B");
                break;

            case Mission.TypeID.Campaign2A:
                AudioController.PlayAmbientTrack("2A");
                break;

            case Mission.TypeID.Campaign2B:
                AudioController.PlayAmbientTrack("2B");
                // Only some missions keep a "DeploymentEffects" object; it is revealed and
                // destroyed during showcase.
                _deploymentEffects = GameObject.Find("DeploymentEffects");
                break;

            case Mission.TypeID.Campaign3:
                AudioController.PlayAmbientTrack("3");
                break;

            case Mission.TypeID.Campaign4A:
                AudioController.PlayAmbientTrack("4A");
                _deploymentEffects = GameObject.Find("DeploymentEffects");
                break;

            case Mission.TypeID.Campaign4B:
                AudioController.PlayAmbientTrack("4B");
                break;

            case Mission.TypeID.Campaign5:
                AudioController.PlayAmbientTrack("5");
                break;

            case Mission.TypeID.Campaign6:
                AudioController.PlayAmbientTrack("6");
                break;

            case Mission.TypeID.Campaign7A:
                AudioController.PlayAmbientTrack("7A");
                break;

            case Mission.TypeID.Campaign7B:
                AudioController.PlayAmbientTrack("7B");
                break;

            case Mission.TypeID.Campaign8A:
                AudioController.PlayAmbientTrack("8A");
                break;

            case Mission.TypeID.Campaign8B:
                AudioController.PlayAmbientTrack("4A");
                break;

            case Mission.TypeID.Campaign9:
                AudioController.PlayAmbientTrack("9");
                break;

            case Mission.TypeID.Campaign10A:
                AudioController.PlayAmbientTrack("10A");
                _deploymentEffects = GameObject.Find("DeploymentEffects");
                break;

            case Mission.TypeID.Campaign10B:
                AudioController.PlayAmbientTrack("8A");
                break;

            case Mission.TypeID.Campaign11A:
                AudioController.PlayAmbientTrack("11A");
                break;

            case Mission.TypeID.Campaign11B:
                AudioController.PlayAmbientTrack("11B");
                break;

            case Mission.TypeID.Campaign11C:
                AudioController.PlayAmbientTrack("11C");
                break;

            case Mission.TypeID.Campaign11D:
                AudioController.PlayAmbientTrack("11D");
                break;

            case Mission.TypeID.Campaign12A:
                AudioController.PlayAmbientTrack("12A");
                GameController.Instance.StartCoroutine(AudioController.Instance.CoroutinePlayStinger("DefeatTheBloodSister_v1.8"));
                break;

            case Mission.TypeID.Campaign12B:
                AudioController.PlayAmbientTrack("12B");
                GameController.Instance.StartCoroutine(AudioController.Instance.CoroutinePlayStinger("DefendTheKeep_v1.3"));
                break;

            case Mission.TypeID.U1:
                AudioController.PlayAmbientTrack("12A");
                break;

            case Mission.TypeID.U2:
                AudioController.PlayAmbientTrack("U2");
                break;

            case Mission.TypeID.U3:
                AudioController.PlayAmbientTrack("2A");
                break;

            case Mission.TypeID.Skirmish1:
                AudioController.PlayAmbientTrack("2B");
                break;

            case Mission.TypeID.Skirmish2:
                AudioController.PlayAmbientTrack("4B");
                break;

            case Mission.TypeID.Skirmish3:
                AudioController.PlayAmbientTrack("4A");
                break;

            case Mission.TypeID.Skirmish4:
                AudioController.PlayAmbientTrack("9");
                break;

            case Mission.TypeID.Skirmish5:
                AudioController.PlayAmbientTrack("11C");
                break;

            case Mission.TypeID.Skirmish6:
                AudioController.PlayAmbientTrack("6");
                break;

            case Mission.TypeID.Skirmish7:
                AudioController.PlayAmbientTrack("8A");
                break;

            case Mission.TypeID.Skirmish8:
                AudioController.PlayAmbientTrack("11B");
                break;

            case Mission.TypeID.Skirmish9:
                AudioController.PlayAmbientTrack("11D");
                break;

            case Mission.TypeID.Skirmish10:
                AudioController.PlayAmbientTrack("12B");
                break;

            default:
                break;
        }


        // Show start overlay if needed
        _gameUI.MissionStartArea.gameObject.SetActive(true);
        _gameUI.MissionStartArea.SetGlobalInteraction(true);
        _gameUI.MissionStartArea.ShowLocationName(GameController.Instance.CurrentMission.LocationName);

        bool waitInput = !_gameController.AIvsAI;
        // One flag is shared by the start overlay, goal dialog and person dialog; each wait
        // re-arms it, and any tap on MissionStartArea clears it.
        System.Action userInputDelegate = delegate() { waitInput = false; };
        _gameUI.MissionStartArea.UserTapped += userInputDelegate;

        float timeStart = Time.time;
        // The location overlay ends after three seconds or on a tap, whichever comes first.
        while ((Time.time - timeStart) < 3.0f && waitInput)
        {
            yield return null;
        }
        Mission curQuest = GameController.Instance.CurrentMission;

        // Show goal dialog
        _gameController.UpdateScoreboard();

        yield return new WaitForSeconds(0.5f);

        // Outside pass and play each side sees its own goal; pass and play shows one shared
        // mission goal.
        if (_deployingPlayer != null && !curQuest.IsPassAndPlay)
        {
            _gameUI.GoalDialog.Show(Mission.GetAsymmetricalGoal(curQuest.MissionID, _deployingPlayer.Data.ID));
        }
        else
        {
            _gameUI.GoalDialog.Show(Mission.GetMissionGoal(curQuest.MissionID));
        }

        // In AI versus AI the flag starts false so the goal dialog does not wait for input.
        waitInput = !_gameController.AIvsAI;
        while (waitInput)
        {
            yield return null;
        }

        _gameUI.GoalDialog.Hide();

        string personDialogImageName = Mission.GetMissionSpeechPerson(curQuest.MissionID);

        // User has clicked on the goal dialog, if there is a special person dialog
        // (from scenario 2.2 and onwards) they are presented with that
        if (Mission.IsExpansion1CampaignMission(curQuest.MissionID) || _gameController.IsCampaignGame)
        {
            if (!string.IsNullOrEmpty(personDialogImageName))
            {
                _gameUI.PersonDialog.Show(personDialogImageName, Mission.GetMissionSpeechDialogue(curQuest.MissionID), _deployingPlayer.Data.Faction);

                waitInput = !_gameController.AIvsAI;
                while (waitInput)
                {
                    yield return null;
                }

                _gameUI.PersonDialog.Hide();
            }
        }

        // Cleanup
        _gameUI.MissionStartArea.SetGlobalInteraction(false);
        // The tap handler is detached here so later taps cannot clear waitInput in another
        // coroutine.
        _gameUI.MissionStartArea.UserTapped -= userInputDelegate;

        yield return new WaitForSeconds(1);
        _gameUI.MissionStartArea.gameObject.SetActive(false);
        if (_cameraOrbitAnimation != null)
        {
            StopCoroutine(_cameraOrbitAnimation);
        }
        CameraController.Instance.BlockInput = false;
        // Start deployment for curent player
        StartCoroutine(CoroutineStartDeployment());
    }

    private string GetDeploymentMessage(PlayerController player)
    {
        string UILocDeployMessage = Localization.Get("UI_GameNotification_Deploy");
        if (player == null || player.IsAI)
        {
            return UILocDeployMessage;
        }
        return player.Data.PlayerName + ",\n" + UILocDeployMessage;
    }

    IEnumerator CoroutineCleanupPhase()
    {
        // Stops every coroutine on this phase, including the camera orbit and any pending
        // return-unit or hide coroutines, before moving to lore.
        StopAllCoroutines();
        // Fade out lore and HUD
        if (_gameController.IsCurrentPlayerLocalPlayer == true)
        {
            _gameUI.PhaseArea.SetAdvanceButtonGraphic("PhaseAdvance/PhaseAdvance_Disabled");
        }
        else
        {
            _gameUI.PhaseArea.AdvanceGraphicLocked = true;
        }
        _gameUI.PhaseArea.SetAdvancePhaseGlowActive(false);
        _gameUI.DialogNewPlayer.HideDialog();
        _usedHexes.Clear();
        yield return null;
        Resources.UnloadUnusedAssets();

        // Move lore up into view
        yield return new WaitForSeconds(0.25f);
        _gameUI.LoreArea.LoadPlayer(_deployingPlayer);
        _gameController.UpdateScoreboard();

        // Send message to other player that local player is done deploying
        NetworkMessageController.SendMessage(
            new NetMessageTimer(GameController.Instance.LocalPlayer.Data.ID, false),
            true
            );
        GameController.Instance.LocalPlayer.Timer.StopTimer();

        // If the other player has passed the previous phase but not this one, wait for them to get here
        yield return StartCoroutine(CoroutineWaitForOtherPlayer());

        // Swap player timers
        // Switch to lore phase
        PlayerController currentPlayer = _gameController.CurrentPlayer;
        PlayerController nextPlayer = _gameController.GetNextPlayer();
        // Timers are handed over: the next player's clock stops and the current player's starts
        // for the lore phase.
        nextPlayer.Timer.StopTimer();
        currentPlayer.Timer.StartTimer();

        NetworkGameTimer.ResetAllTimers();

        _tempUnits.Clear();                 // Cleared when transitioning out too
        UnitManager.ClearTempUnitsCache();  // Cleared when transitioning out too

        // Collapse expanded lore if needed
        if (_gameUI.LoreArea.IsExpanded)
        {
            _gameUI.LoreArea.HideExpandedView();
        }

        yield return null;

        // Add command cards for the new location
        currentPlayer.AddCommandCardsForUnits();
        nextPlayer.AddCommandCardsForUnits();

        GameController.Instance.TransitionToPhase<PhaseLore>();
    }

    private void DeployNewUnit(UnitData.UnitType type, HexController onHex)
    {
        if (onHex == null)
        {
            return;
        }

        PlayerArmyUnit armyUnit = FindUnitFromArmy(type);

        if (armyUnit == null)
        {
            DebugBehaviour.LogWarning("Unable to locate unit type in standing army: " + type);
            return;
        }


        // Online, the unit is created through the network and this client does not select it;
        // offline it is made, named and selected here.
        if (NetworkController.IsNetGameConnected)
        {
            // Tell everyone else about this unit spawning
            UnitManager.NetCreateUnit(type, _deployingPlayer.Data.ID, HexBoard.GetNetIndex1D(onHex.Data.CoordinateX, onHex.Data.CoordinateZ));
    		HexBoard.ClearHighlight(onHex);
        }
        else
        {
            // Create the unit and initialize
            UnitController unit = UnitController.CreateUnit(type, _deployingPlayer.Data.ID);
            unit.Initialize(onHex, _deployingPlayer.Data.ID);
            unit.gameObject.name = GenerateUnitGameObjectName(unit.UnitData.UnitID);

            if (_campaign != null)
            {
                // Add the campaign modifiers to this unit, if appropriate
                _campaign.AddCampaignAbilityToUnit(unit);
            }

            // Select deployed unit automatically
            _gameController.SelectUnit(unit);

    		HexBoard.ClearHighlights();
    		ShowDeployableHexes();
        }

        // Make sure the player does not deploy two units with hero status
        if (UnitData.IsHeroUnit(type))
        {
            _deployedHeroUnit = true;
        }

        // Deduct gold point total and decrement the qty of this unit left
        int supplyCost = FindGoldCostForUnitType(type);
        // Quantity is clamped at zero, yet points and used hexes are still recorded for this
        // deployment.
        armyUnit.Qty = Mathf.Max(armyUnit.Qty - 1, 0);
        _ptsMustered += supplyCost;

        // Mark this hex as being one of the very few in the world that is occupied
        _usedHexes.Add(onHex);

        // Update the progress UI
        UpdatePhaseProgress();

        // Update the deployment UI
        _gameUI.DeploymentArea.LoadPlayerDeployments(_curPlayerArmy, _maxMusterPoints - _ptsMustered, _maxMusterPoints, _deployedHeroUnit);
    }

    IEnumerator CoroutineReturnUnit(UnitController unitToReturn)
    {
        DebugBehaviour.Log("Coroutine return unit invoked !");

        if (unitToReturn == null || unitToReturn.UnitData.IsNPC)
        {
            DebugBehaviour.Log("Unit to return is null !");
            yield break;
        }

        PlayerArmyUnit unitFromArmy = FindUnitFromArmy(unitToReturn.UnitData.UnitID);

        // If the unit is deemed to not be part of the player's army e.g. if its from another player
        // then don't allow it to be returned
        if (unitFromArmy == null)
        {
            DebugBehaviour.Log("Unit from a different army");
            yield break;
        }

        //increment available qty;
        unitFromArmy.Qty++;

        // Enable the ability to spawn hero units again
        if (UnitData.IsHeroUnit(unitToReturn.UnitData.UnitID))
        {
            _deployedHeroUnit = false;
        }

        int supplyCost = FindGoldCostForUnitType(unitToReturn.UnitData.UnitID);
        DebugBehaviour.Log("Decrement mustered points");
        _ptsMustered -= supplyCost;

        DebugBehaviour.Log("Mustered points: " + _ptsMustered);

        // Move unit beyond field of view
        unitToReturn.UnitView.rigidbody.MovePosition(new Vector3(-1000, -1000, -1000));

        // Mark this hex as being one of the very few in the world that is no longer occupied by this unit
        _usedHexes.Remove(unitToReturn.CurrentHex);
        DebugBehaviour.Log("Destroying unit over the network");
        NetworkController.Destroy(unitToReturn.gameObject);
        DebugBehaviour.Log("Done destroying");
        UpdatePhaseProgress();

        // Deselect unit
        _gameController.DeselectCurrentUnit(false);

        // Update UI
        _gameUI.DeploymentArea.LoadPlayerDeployments(_curPlayerArmy, _maxMusterPoints - _ptsMustered, _maxMusterPoints, _deployedHeroUnit);

        if (NetworkController.IsNetGameConnected)
        {
            // In SP, by this point, the unit has already been destroyed on the client -- thus the
            // weird need to check for net

            HexBoard.SetHighlight(unitToReturn.CurrentHex, HexBoard.HexHighlightType.Selectable);
        }
        else
        {
            yield return StartCoroutine(CoroutineWaitFrameAndShowDeployableHexes(false));
        }
    }

    PlayerArmyUnit FindUnitFromArmy(UnitData.UnitType type)
    {
        return _curPlayerArmy.Find(delegate(PlayerArmyUnit unit)
        {
            return unit.Type == type;
        });
    }

    /// <summary>
    /// Wait a frame and show deployable hexes. Sometimes the unit does not destroy itself in the same frame that remove is executed, so wait a frame
    /// </summary>
    IEnumerator CoroutineWaitFrameAndShowDeployableHexes(bool clearHexes)
    {
        yield return new WaitForEndOfFrame();
        if (clearHexes)
        {
            HexBoard.ClearHighlights();
        }
        ShowDeployableHexes();
    }

    int FindGoldCostForUnitType(UnitData.UnitType type)
    {
        foreach (PlayerArmyUnit unit in _curPlayerArmy)
        {
            if (unit.Type == type)
            {
                return unit.Cost;
            }
        }
        // An unknown type costs zero, so deploying or returning it leaves the muster total
        // unchanged.
        return 0;
    }

    /// <summary>
    /// If the player has selected a unit from their army to place, give them hints regarding specific terrain they can place units upon
    /// </summary>
    public void ShowDeployableHexes()
    {
        // Nothing is highlighted until an army type is chosen and its preview unit exists.
        if (_curSelectedArmyUnit == null || !_tempUnits.ContainsKey(_curSelectedArmyUnit.Type))
        {
            return;
        }
        
        UnitController unitToPlace = _tempUnits[_curSelectedArmyUnit.Type];

        // Calculate which hexes the unit to place, can be placed upon and highlight them
        HashSet<HexController> hexes = GetDeployableHexesForUnit(unitToPlace);
        HexBoard.SetHighlights(hexes, HexBoard.HexHighlightType.Selectable);

        // Also highlight the hexes the current player can deploy to so there is am obvious difference and indicator of where enemy units can be placed
        if (_gameController.IsCustomGame)
        {
            PlayerController opponent = _gameController.GetEnemyToPlayer(_deployingPlayer);
            HexBoard.SetHighlights(GetAllDeployableHexesForPlayer(opponent.Data.ID), HexBoard.HexHighlightType.EnemyHighlight);
        }
    }

    IEnumerator CoroutineEnterShowcaseMode()
    {
        bool isPassAndPlay = _gameController.CurrentMission.IsPassAndPlay;

		// Set first so hex and unit taps are ignored during the reveal.
		_isShowcasing = true;

        // Stop timer for current local player
        if (NetworkGameTimer.SupportsTimer())
        {
            NetworkMessageController.SendMessage(new NetMessageTimer(
                GameController.Instance.LocalPlayer.Data.ID, false), true);
            GameController.Instance.LocalPlayer.Timer.StopTimer();
        }

        yield return null;

        // If the local player is human, load their deployed army into the lore
        if (_gameController.LocalPlayer.IsAI == false)
        {
            _gameUI.LoreArea.LoadPlayer(_deployingPlayer);
        }
        _gameController.LoadPlayerAreas();

        // Show HUD
        AudioController.Play(SoundHookID.UI_RevealHUD);

        _gameUI.SetBottomEdgeVisible(true);
        _gameUI.EnemyArea.Show();
        _gameUI.PlayerArea.Show();
        _gameUI.PhaseArea.SetVisible(true);

        yield return null;

        _gameController.DeselectCurrentUnit(true);
        _gameUI.SelectionArea.SetVisible(true);
        _gameUI.PhaseArea.ShowIcons();

        _gameUI.PhaseArea.SetAdvanceButtonGraphic("PhaseAdvance/PhaseAdvance_Disabled");
        _gameUI.PhaseArea.SetAdvancePhaseGlowActive(false);

        HexBoard.ClearHighlights();

        yield return null;

        // Hide deployment UI
        yield return StartCoroutine(_gameUI.DeploymentArea.CoroutineHideView());

        yield return StartCoroutine(CoroutineWaitForOtherPlayer());


        // Start timer
        NetworkGameTimer.ResetAllTimers();
        NetworkMessageController.SendMessage(
            new NetMessageTimer(GameController.Instance.LocalPlayer.Data.ID, true), true);
        GameController.Instance.LocalPlayer.Timer.StartTimer();
        _networkPhaseDone = false;

        CameraController _camController = CameraController.Instance;

        // Reset the camera right before showing units so they dont see the effects from hidden
        // units revealed on UI_Appear
        if (HexBoard.IsPresent)
        {
            // The camera is reset before spawn effects fire so the effects of hidden units are not
            // seen from the previous angle.
            yield return StartCoroutine(_camController.CoroutineAnimateFocusWorldPositionTo(HexBoard.BoardView.Center.position, kShowcaseZoomLevel));
        }

        // Reveal units deployed and activate effects on the opponent's units
        PlayerController enemyPlayer = _gameController.GetEnemyToPlayer(_deployingPlayer);
        // Enemy units hidden at deployment are revealed through their stored spawn effects.
        foreach (UnitController unit in enemyPlayer.GetAllUnits())
        {
            unit.FireSpawnEffects();
        }

        // This will cause double-rendering of effects when local player's units are revealed, but is enough
        // time into the stream where it doesnt matter due to them glowing quickly.
        if (isPassAndPlay)
        {
            foreach (UnitController unit in _deployingPlayer.GetAllUnits())
            {
                unit.FireSpawnEffects();
            }
        }

        AudioController.Play(SoundHookID.Deployment_Reveal_Uthuk_Positions);
        if (_deploymentEffects != null)
        {
            AudioController.Play(SoundHookID.Deployment_Crows);
            foreach (Transform childEffect in _deploymentEffects.transform)
            {
                childEffect.gameObject.SetActive(true);
            }
            // The crow effects are shown once and removed after five seconds.
            Destroy(_deploymentEffects, 5f);
        }

        yield return new WaitForSeconds(0.1f);
        // Reactivates every unit under the units parent, including those hidden by
        // CoroutineHideDeployedUnits.
        NGUITools.SetActiveChildren(GameController.Instance.UnitsParentTransform.gameObject, true);

        // Start orbit camera
        _cameraOrbitAnimation = CameraController.Instance.CoroutineOrbitCamera(kRotationSpeed);

        if (HexBoard.IsPresent)
        {
            yield return StartCoroutine(CameraController.Instance.CoroutineAnimateFocusWorldPositionTo(HexBoard.BoardView.Center.position, kShowcaseZoomLevel, 0.2f));
        }
        StartCoroutine(_cameraOrbitAnimation);

        // Wait for showcase
        yield return new WaitForSeconds(3);

        // Show New player dialog and wait for input to dismiss
        _gameUI.DialogNewPlayer.ShowNewPlayer(_gameController.CurrentPlayer, isPassAndPlay);
        if (isPassAndPlay)
        {
            yield return StartCoroutine(_gameUI.DialogNewPlayer.CoroutineWaitForInput());
        }
        else
        {
            yield return new WaitForSeconds(1.5f);
        }

        _gameUI.DialogNewPlayer.HideDialog();

        // Enter final exposition on lore unit
        _gameUI.LoreArea.ShowStartupAnimation();

        // Show advance phase button and AI proceed to if necessary based on current player
        if (_gameController.CurrentPlayer != _gameController.LocalPlayer && _gameController.CurrentPlayer.IsAI)
        {
            _gameUI.PhaseArea.ShowPlayerAdvanceButton(_gameController.CurrentPlayer);

            yield return null;

            // Because _isShowcasing is now true, this call commits and goes to the lore phase.
            OnPhaseAdvanceTapped();
        }
        else
        {
            _gameUI.PhaseArea.SetAdvanceButtonGraphic("PhaseAdvance/PhaseAdvance_Lore");

            yield return null;

            _gameUI.PhaseArea.SetAdvancePhaseGlowActive(true);
        }
    } 

    private void OnUnitArmyTypeSelected(PlayerArmyUnit unitSelected)
    {
        // A second tap on the selected type opens its info dialog; a different type swaps
        // selection and redraws highlights.
        if (unitSelected == _curSelectedArmyUnit)
        {
            _gameUI.DeploymentArea.ShowUnitInfoDialogForUnit(_tempUnits[_curSelectedArmyUnit.Type]);
            _curSelectedArmyUnit = unitSelected;
        }
        else
        {
            if (_gameUI.DeploymentArea.DialogUnitInfo.Visible == true)
            {
                _gameUI.DeploymentArea.DialogUnitInfo.Hide();
            }

            _gameUI.DeploymentArea.SetSelected(unitSelected);
            _curSelectedArmyUnit = unitSelected;

            HexBoard.ClearHighlights();
            ShowDeployableHexes();
        }
    }
}

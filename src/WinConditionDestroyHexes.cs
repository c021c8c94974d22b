/*
 * Runs an attack mission on MissionHexDestroy buildings. At each scoring step, every building hex
 * holding a non-flying unit of this player is razed, and the score becomes the count razed so far
 * plus the new ones, toward a goal parsed from XML. Razing moves the hex from the goal list and
 * _buildingHexes to _deadBuildingHexes, swaps the geometry for a razed prefab and deletes the
 * MissionHexDestroy component, so later searches skip it. Only player ID 1 is registered for
 * scoring. Goal-hex weights rise as the score nears the goal, and flying units give them little
 * weight.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

public class WinConditionDestroyHexes : WinConditionBase
{
    /// <summary>
    /// Stays -1 until the constructor parses the goal; it serves as both PointGoal and the pip
    /// count.
    /// </summary>
    private int _pointGoal = -1;

    /// <summary>
    /// Razed hexes; their count is the score reported by GetCurrentScore.
    /// </summary>
    protected IList<HexController> _deadBuildingHexes;
    /// <summary>
    /// Buildings still standing, walked by CoroutineScoreTurn.
    /// </summary>
    protected IList<HexController> _buildingHexes;

    public WinConditionDestroyHexes(XElement xmlElement) : base(xmlElement)
    {
        ParsePointGoal(xmlElement, out _pointGoal, 0);                 // Required
        
        _deadBuildingHexes = new List<HexController>();
        _scoreboardData.NumPips = _pointGoal;
    }

    /// <summary>
    /// UnitDeploymentWeights returns this same static array, so writes by any caller would show in
    /// every instance.
    /// </summary>
    private static readonly float[] s_unitWeightsDestroyHexes = { 0.3f, 0.15f, 0.30f, 0.15f, 0.10f };

    public override void Cleanup()
    {
        base.Cleanup();
        if (_deadBuildingHexes != null) _deadBuildingHexes.Clear();
        _deadBuildingHexes = null;
    }

    public override int PointGoal
    {
        get { return _pointGoal; }
    }

    public override float[] UnitDeploymentWeights
    {
        get
        {
            return s_unitWeightsDestroyHexes;
        }
    }

    public override void InitializeWinCondition(PlayerController player, PlayerController opponent)
    {
        // Gathered before the base initialization with the same filter as FindGoalHexes, but as a
        // separate list. This is why CoroutineRazeBuilding has to remove a hex from both.
        _buildingHexes = new List<HexController>(HexBoard.GetHexes(hex => hex != null && hex.HasComponent<MissionHexDestroy>()));
        base.InitializeWinCondition(player, opponent);

        _bitShiftedPlayerIdToScoreOn = BitShiftPlayerId(1);
    }

    public override bool ShouldAdvance(UnitController unit, HexController evacuatedHex)
    {
        // Tests the unit's own hex, not the evacuated one, so a unit standing on a goal building
        // never advances off it.
        if (IsGoalHex(unit.CurrentHex)) return false;

        return base.ShouldAdvance(unit, evacuatedHex);
    }

    protected override IList<HexController> FindGoalHexes()
    {
        return new List<HexController>(HexBoard.GetHexes(hex => hex != null && hex.HasComponent<MissionHexDestroy>()));
    }

    public override IEnumerator CoroutineScoreTurn()
    {
        var buildingsToRaze = new List<HexController>();
        UnitController unitOnHex = null;
        foreach (var hex in _buildingHexes)
        {
            if (ContainsUnitWithPlayerId(hex, _player.Data.ID))
            {
                unitOnHex = hex.Data.CurrentUnit;
                if (unitOnHex != null && !unitOnHex.IsFlying)
                {
                    buildingsToRaze.Add(hex);
                }
            }
        }

        if(buildingsToRaze.Count == 0)
            yield break;
        
        // The score is set before any razing starts, because each raze adds to _deadBuildingHexes.
        // For example, 2 razed earlier and 3 now gives 5.
        _player.Data.Score = GetCurrentScore() + buildingsToRaze.Count;
        GameUIManager.Instance.UpdateScoreForPlayer(_player);
        // All razes run together but only the last is awaited. With three buildings, the first two
        // are started and the step waits on the third, which pauses 0.6 seconds before its
        // geometry swap.
        for (int i = 0; i < buildingsToRaze.Count; i++)
        {
            if (i == buildingsToRaze.Count - 1)
            {
                yield return PersistentGameObject.Instance.StartCoroutine(CoroutineRazeBuilding(buildingsToRaze[i]));
            }
            else
            {
                PersistentGameObject.Instance.StartCoroutine(CoroutineRazeBuilding(buildingsToRaze[i]));
            }
        }

        yield return null;
    }
    public override float GetHexWeight(HexController hex)
    {
        float weight = 0;
        if (IsGoalHex(hex))
        {
            // The weight grows as the score approaches the goal, with the score capped one below
            // it so the divisor never reaches zero. With goal 5, score 2 gives 5/3 ≈ 1.67 and
            // score 4 or more gives 5. An empty goal hex is four times that and the result is
            // scaled by 10, so goal 5, score 2 on an empty hex gives about 66.7. Hexes that are
            // not goals weigh 0.
            weight = (float)_pointGoal/(_pointGoal - Mathf.Min(_player.Data.Score, _pointGoal-1));
            if (hex.Data.IsEmpty) // prioritize empty hexes
            {
                weight *= 4;
            }
        }
        return weight*10;
    }

    public override float GetHexWeight(HexController hex, UnitController unit)
    {
        if(IsGoalHex(hex) && unit.IsFlying)
        {
            // Flying units do not raze in CoroutineScoreTurn, so goal hexes are worth only 0.1 to
            // them.
            return 0.1f;
        }

        return GetHexWeight(hex);
    }

    public override bool WillScoreThisTurn(UnitController unit)
    {
        if (unit == null) return false;

        // Once goal hexes exist, scoring means a non-flying unit on a goal hex; the base rule
        // applies only before that.
        if (_goalHexes != null)
            return _goalHexes.Contains(unit.CurrentHex) && !unit.IsFlying;
        
        return base.WillScoreThisTurn(unit);
    }

    protected override bool NeedToUpdateDistanceMaps()
    {
        return true;
    }

    protected virtual int GetCurrentScore()
    {
        return _deadBuildingHexes.Count;
    }
    /// <summary>
    /// The bookkeeping happens first, so the hex counts as razed even when its building component
    /// is missing. In that case the effects, geometry swap and MissionHexDestroy removal are
    /// skipped.
    /// </summary>
    protected virtual IEnumerator CoroutineRazeBuilding(HexController hex)
    {
        if (hex == null) yield break;
        if (!_goalHexes.Remove(hex))
        {
            DebugBehaviour.LogWarning(string.Format("{0} not found in goal hexes...", hex));
        }
        // move hex from _buildingHexes to _deadBuildingHexes
        if (!_buildingHexes.Remove(hex))
        {
            DebugBehaviour.LogWarning(string.Format("{0} not found in building hexes...", hex));
        }
        _deadBuildingHexes.Add(hex);

        // Set the geometry to be the razed building
        var buildingComp = hex.GetComponent<TerrainBuilding>();
        if (buildingComp == null)
        {
            DebugBehaviour.LogWarning(string.Format("Unable to locate building mod on {0}", hex));
            yield break;
        }

        var missionHex = hex.GetComponent<MissionHexDestroy>();
        if (missionHex == null)
        {
            DebugBehaviour.LogWarning(string.Format("Unable to locate mission mod on {0}", hex));
        }

        AudioController.Play(SoundHookID.Building_Burning);

        EffectFactory.Create(EffectType.BuildingFire, hex.transform.position);

        CameraController.Instance.ShakeCamera(0.2f, 1f);
        yield return new WaitForSeconds(0.6f);
    
        var razedEffect = EffectFactory.Create(EffectType.RazedBuildingPassive, hex.transform.position);
        // Parented under the building's transform. Destroying the TerrainBuilding component below
        // removes only the component, so this effect stays.
        razedEffect.transform.parent = buildingComp.transform;

        UnitEnterSwitcher switcher = null;
        if (!HexBoard.TryGetSwitcher(hex.transform.position, out switcher))
        {
            DebugBehaviour.LogWarning("Unable to find UnitEnterSwitcher on hex geometry");
        }
        else
        {
            // The hex's existing geometry under the switcher is deactivated and the razed-building
            // prefab added in its place.
            NGUITools.SetActiveChildren(switcher.gameObject, false);
            var razedBuilding = NGUITools.AddChild(switcher.gameObject, Resources.Load<GameObject>("Prefabs/Terrain/RazedBuilding"));
            razedBuilding.isStatic = true;
        }

        Object.Destroy(buildingComp);
        // Destroy mission hex that started the scoring
        if (missionHex != null)
        {
            // With MissionHexDestroy gone, FindGoalHexes no longer returns this hex.
            Object.Destroy(missionHex);
        }
    }

    /// <summary>
    /// Plays a cinematic destruction of a Gatehouse. It hides the deployment, lore, phase,
    /// bottom-edge, player, enemy and selection UI, then moves the camera to the gatehouse's
    /// cinematic angle over 3 seconds when it has one. After a one-second wait it hides the view of
    /// the unit on the hex and plays the destruction. None of the hidden UI is restored here.
    /// </summary>
    protected static IEnumerator CoroutineRazeImportantBuilding(HexController hex, Gatehouse buildingToDestroy, SoundHookID soundToPlay)
    {
        if (buildingToDestroy == null) yield break;

        AudioController.Play(soundToPlay);

        var _gameUI = GameUIManager.Instance;
        _gameUI.DeploymentArea.gameObject.SetActive(false);
        _gameUI.LoreArea.SetVisible(false);
        _gameUI.PhaseArea.SetAdvanceButtonVisible(false);
        _gameUI.PhaseArea.SetPhaseIconsVisible(false);
        _gameUI.SetBottomEdgeVisible(false);
        _gameUI.EnemyArea.Hide();
        _gameUI.PlayerArea.Hide();
        _gameUI.SelectionArea.SetVisible(false);

        if (buildingToDestroy.CinematicCameraAngle != null)
        {
            yield return PersistentGameObject.Instance.StartCoroutine(CameraController.Instance.CoroutineAnimateCameraToTransform(buildingToDestroy.CinematicCameraAngle, 3f));
        }
        yield return new WaitForSeconds(1f);
        UnitController winningUnit = hex.Data.CurrentUnit;
        if (winningUnit != null)
        {
            winningUnit.UnitView.gameObject.SetActive(false);
        }
        buildingToDestroy.PlayDestruction();
  }
}

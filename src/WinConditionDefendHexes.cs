/*
 * Defends MissionHexDestroy buildings for a fixed number of rounds, so PointGoal and the
 * scoreboard pip count are the round limit. At the start of each command phase a warning billboard
 * is shown over every goal hex holding an opponent unit. At the end of the phase all of them are
 * hidden and returned to a pool. AI weights double on empty goal hexes, and units standing on goal
 * hexes hold their attack.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

public class WinConditionDefendHexes : WinConditionBase
{
    private Queue<EffectBillboardTexture> _poolEffects;
    private List<EffectBillboardTexture> _usedEffects;

    public WinConditionDefendHexes(XElement xmlElement) : base(xmlElement)
    {
        // Pips count rounds rather than points.
        if(_scoreboardData != null)
            _scoreboardData.NumPips = _roundLimit;

        _poolEffects = new Queue<EffectBillboardTexture>(5);
        _usedEffects = new List<EffectBillboardTexture>(5);

        // Generate Perils for later use
        EffectBillboardTexture peril = null;
        // Five hidden billboards are made up front; a factory failure simply leaves the pool
        // shorter.
        for (int i = 0; i < 5; i++)
        {
            peril = CreateBuildingWarningEffect();
            if (peril != null)
            {
                _poolEffects.Enqueue(peril);
            }
        }
    }

    public override void InitializeWinCondition(PlayerController player, PlayerController opponent)
    {
        base.InitializeWinCondition(player, opponent);

        _bitShiftedPlayerIdToScoreOn = BitShiftPlayerId(0) | BitShiftPlayerId(1);
    }

    protected override IList<HexController> FindGoalHexes()
    {
        return new List<HexController>(HexBoard.GetHexes(hex => hex != null && hex.HasComponent<MissionHexDestroy>()));
    }

    public override int PointGoal
    {
        get
        {
            return _roundLimit;
        }
    }

    public override float GetHexWeight(HexController hex)
    {
        // An empty goal hex counts double, e.g. a base weight of 3 becomes 6. Other hexes keep the
        // base weight.
        var empty = 1;
        if(IsGoalHex(hex) && hex.Data.IsEmpty)
        {
            empty = 2;
        }
        return empty*base.GetHexWeight(hex);
    }

    public override bool ShouldHoldAttack(UnitController unit)
    {
        return _goalHexes.Contains(unit.CurrentHex);
    }

    protected override bool NeedToUpdateDistanceMaps()
    {
        return true;
    }

    /// <summary>
    /// Not an iterator itself, so the effects are shown as soon as this is called, before the base
    /// enumerator it returns is run.
    /// </summary>
    public override IEnumerator CoroutineBeginCommandPhaseLogic()
    {
        if(_goalHexes != null)
        {
            foreach (var hex in _goalHexes)
            {
                if (ContainsUnitWithPlayerId(hex, _opponent.Data.ID))
                {
                    ShowBuildingDefendEffect(hex);
                }
            }
        }

        return base.CoroutineBeginCommandPhaseLogic();
    }

    public override IEnumerator CoroutineEndCommandPhaseLogic()
    {
        // Likewise, the effects are hidden as soon as this is called.
        ResetBuildingDefendEffects();
        return base.CoroutineEndCommandPhaseLogic();
    }

    private void ShowBuildingDefendEffect(HexController buildingHex)
    {
        if (buildingHex == null) return;

        EffectBillboardTexture peril = null;

        // The pool grows by one when more goal hexes are threatened than billboards remain.
        if (_poolEffects.Count == 0)
        {
            peril = CreateBuildingWarningEffect();
            if (peril != null)
            {
                _poolEffects.Enqueue(peril);
            }
        }
        peril = _poolEffects.Dequeue();
        peril.transform.position = buildingHex.transform.position;
        peril.gameObject.SetActive(true);
        peril.Show();
        // Tracked so ResetBuildingDefendEffects can return it to the pool.
        _usedEffects.Add(peril);
    }

    private void ResetBuildingDefendEffects()
    {
        foreach (var peril in _usedEffects)
        {
            peril.gameObject.SetActive(false);
            peril.Hide();
            _poolEffects.Enqueue(peril);
        }
        _usedEffects.Clear();
    }

    private static EffectBillboardTexture CreateBuildingWarningEffect()
    {
        // The as-cast yields null for any other effect type, and the Unity bool check also rejects
        // a destroyed object. In either case nothing is pooled.
        var eff = EffectFactory.Create(EffectType.BuildingPeril, Vector3.zero) as EffectBillboardTexture;
        if (eff)
        {
            eff.gameObject.SetActive(false);
            eff.Hide();
            return eff;
        }
        return null;
    }
}

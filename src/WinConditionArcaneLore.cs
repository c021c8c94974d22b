/*
 * Gives the player one point per orb gathered from arcane-lore hexes and steers the AI toward
 * those hexes. InitializeWinCondition records, for each hex with a MissionHexArcaneLore component,
 * how many orbs each of the two players can still take there. On each scoring turn, every such hex
 * where the player still has orbs and has a unit standing scores one point, spends one of that
 * player's orbs and plays the collection effect. HasPowerLeft reads the same table for hex
 * weights, goal hexes and the hold, advance and scoring checks, so those answers change as orbs
 * are spent.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;
using UnityEngine;

public class WinConditionArcaneLore : WinConditionBase
{
    private const int kPowerPerLocation = 3;

    /// <summary>
    /// Maps each hex to a table of player ID to orbs left. It is filled in InitializeWinCondition
    /// and decremented only in CoroutineScoreArcanePower.
    /// </summary>
    private Dictionary<HexController, Dictionary<int, int>> _remainingArcanePowerNew;

    private readonly int _pointGoal;

    public WinConditionArcaneLore(XElement xmlElement)
        : base(xmlElement)
    {
        // If parsing fails, only a log entry is written and construction continues.
        if (!FENVIBEXTools.TryParseInt(xmlElement.Element("PointGoal"), out _pointGoal))
            DebugBehaviour.Log("ArcaneLoreWinCondition - Unable to parse point goal");

        if (_scoreboardData != null)
        {
            _scoreboardData.NumPips = _pointGoal;
        }
    }

    public override IEnumerator CoroutineScoreTurn()
    {
        // Qualifying hexes are gathered first and scored afterwards; the list is created only if
        // at least one hex qualifies.
        List<HexController> hexesToScore = null;
        foreach (HexController hex in _remainingArcanePowerNew.Keys)
        {
            if (HasPowerLeft(hex, Player.Data.ID))
            {
                if (ContainsUnitWithPlayerId(hex, _player.Data.ID))
                {
                    if (hexesToScore == null)
                    {
                        hexesToScore = new List<HexController>();
                    }
                    hexesToScore.Add(hex);
                }
            }
        }

        if (hexesToScore != null && hexesToScore.Count > 0)
        {
            foreach (HexController hex in hexesToScore)
            {
                // For example, player units on two hexes that still hold orbs raise the score by 2
                // and start two collection coroutines.
                _player.Data.Score += 1;
                // StartCoroutine runs each coroutine up to its first yield at once. The orb
                // spending, effects and shakes therefore happen inside this loop, and this loop
                // does not wait for their 3-second waits.
                PersistentGameObject.Instance.StartCoroutine(CoroutineScoreArcanePower(hex));
            }
            // One UI update, one sound and one 2-second wait cover all hexes scored this turn.
            GameUIManager.Instance.UpdateScoreForPlayer(_player);
            AudioController.Play(SoundHookID.Mission_GatherPower);
            yield return new WaitForSeconds(2);
        }
    }

    private IEnumerator CoroutineScoreArcanePower(HexController hex)
    {
        // Indexes directly because callers pass only hexes that passed HasPowerLeft for this
        // player, so both keys exist and the count is at least 1 before the decrement.
        _remainingArcanePowerNew[hex][Player.Data.ID]--;
        MissionHexArcaneLore missionMod = hex.GetComponent<MissionHexArcaneLore>();
        if (missionMod == null)
        {
            DebugBehaviour.LogWarning("Unable to locate MissionArcaneLore on hex");
        }
        else
        {
            missionMod.RemoveOrb(_player.Data.ID);
        }

        // Only blue and red players get an effect; any other colour gets none.
        if (_player.Data.Color == PlayerData.PlayerColor.Blue)
        {
            EffectFactory.Create(EffectType.CollectArcaneLoreBlue, hex.transform.position);
        }
        else if (_player.Data.Color == PlayerData.PlayerColor.Red)
        {
            EffectFactory.Create(EffectType.CollectArcaneLoreRed, hex.transform.position);
        }

        CameraController.Instance.ShakeCamera(.04f, .4f);
        yield return new WaitForSeconds(3);
    }

    public override void InitializeWinCondition(PlayerController player, PlayerController opponent)
    {
        HashSet<HexController> hexes = HexBoard.GetHexes(
            hex => hex != null &&
            hex.HasComponent<MissionHexArcaneLore>());

        _remainingArcanePowerNew = new Dictionary<HexController, Dictionary<int, int>>();
        MissionHexArcaneLore arcaneHex;
        foreach (HexController hex in hexes)
        {
            arcaneHex = hex.GetComponent<MissionHexArcaneLore>();
            // The collection initializer calls Add, so player and opponent must have different
            // IDs, or the repeated key throws.
            _remainingArcanePowerNew.Add(hex,
                                         new Dictionary<int, int>
                                             {
                                                 {
                                                     player.Data.ID, arcaneHex.GetOrbCount(player.Data.ID)
                                                 },
                                                 {
                                                     opponent.Data.ID, arcaneHex.GetOrbCount(opponent.Data.ID)
                                                 }
                                             });
        }

        base.InitializeWinCondition(player, opponent);
    }

    public override float GetHexWeight(HexController hex)
    {
        // Hexes where neither side has orbs left weigh 0.
        if (HasPowerLeft(hex, Player.Data.ID) || HasPowerLeft(hex, Opponent.Data.ID))
        {
            return GetGoalWeightedHexScore(hex, _pointGoal);
        }
        return 0;
    }

    public override bool ShouldAdvance(UnitController unit, HexController evacuatedHex)
    {
        // Checks Player's orbs on the unit's hex whatever side the unit belongs to; a unit on such
        // a hex stays put.
        if (HasPowerLeft(unit.CurrentHex, Player.Data.ID))
        {
            return false;
        }

        return base.ShouldAdvance(unit, evacuatedHex);
    }

    public override bool WillScoreThisTurn(UnitController unit)
    {
        if (_remainingArcanePowerNew.ContainsKey(unit.CurrentHex))
        {
            // True when the unit's own side still has orbs on this arcane hex, or when the player
            // leads on score.
            return HasPowerLeft(unit.CurrentHex, unit.UnitData.PlayerID) ||
                   (_player.Data.Score > _opponent.Data.Score);
        }
        return false;
    }

    public override bool ShouldHoldAttack(UnitController unit)
    {
        return HasPowerLeft(unit.CurrentHex, Player.Data.ID);
    }

    protected override bool NeedToUpdateDistanceMaps()
    {
        // Goal hexes depend on orb counts and unit positions, which change from turn to turn.
        return true;
    }

    protected override IList<HexController> FindGoalHexes()
    {
        // Goals are hexes where the player has orbs but no unit yet, plus hexes where the opponent
        // has orbs and an opponent unit stands. A hex the player already occupies is not a goal
        // for the player's own orbs.
        return
            new List<HexController>(_remainingArcanePowerNew.Keys.Where(
                                                                        hex =>
                                                                        (HasPowerLeft(hex, Player.Data.ID) &&
                                                                         !ContainsUnitWithPlayerId(
                                                                                                   hex,
                                                                                                   _player.Data.ID)) ||
                                                                        (HasPowerLeft(hex, Opponent.Data.ID) &&
                                                                         ContainsUnitWithPlayerId(
                                                                                                   hex,
                                                                                                   _opponent.Data.ID))));
    }

    private bool HasPowerLeft(HexController hex, int playerId)
    {
        // False for a null hex, a hex missing from the table, an unknown player ID or a count at
        // or below zero.
        return hex != null &&
               _remainingArcanePowerNew.ContainsKey(hex) &&
               _remainingArcanePowerNew[hex].ContainsKey(playerId) &&
               _remainingArcanePowerNew[hex][playerId] > 0;
    }
}

/*
 * Scores a player for standing on the opponent's stronghold hexes and burns those buildings down.
 * At setup, every hex with a stronghold mission component joins the defend list when the player is
 * its defender and the attack list when the player is its attacker. The player's own strongholds
 * also get faction banners. Goal hexes for AI weighting are the attack hexes plus any defend hex
 * the player does not hold. Each scoring turn adds points, moves razed hexes out of the goal and
 * attack lists into the dead list, and plays the raze effects.
 */
using UnityEngine;
using System.Xml.Linq;
using System;
using System.Collections;
using System.Collections.Generic;

// This class will use a hex's Mission Mod to determine it's status as a goal hex.
// Based on the hex's MissionHexStronghold Defender/Attacker IDs to determine ownership
// and status as part of the the Attack or Defend group.
public class WinConditionStronghold : WinConditionBase
{
  protected List<HexController> _defendHexes;
  protected List<HexController> _attackHexes;
	
  protected Texture2D _strongholdBannerTexture;

  protected List<HexController> _deadBuildingHexesNew; 
  protected readonly int _goalLimit = -1;

  public WinConditionStronghold( XElement element )
    : base( element )
  {
    _defendHexes      = new List<HexController>();
    _attackHexes      = new List<HexController>();

    _deadBuildingHexesNew  = new List<HexController>();

    int newGoalLimit       = 0;
    // A failed parse is only logged; construction goes on with whatever value the parse leaves in
    // newGoalLimit, which also becomes the scoreboard pip count.
    if ( !FENVIBEXTools.TryParseInt( element.Element( "PointGoal" ), out newGoalLimit, -1 ) )
    {
      DebugBehaviour.Log( "WinConditionDestroyHexes Parse Error: Unable to determine destruction goal" );
    }
    _goalLimit     = newGoalLimit;

    _scoreboardData.NumPips = newGoalLimit;     // adds Pips to the Stronghold Scoreboard
  }

  public override void Cleanup()
  {
    base.Cleanup();

    // The lists are emptied and then left null, so they can't be used after Cleanup.
    if( _deadBuildingHexesNew != null )
    {
      _deadBuildingHexesNew.Clear();
    }
    if( _defendHexes != null )
    {
      _defendHexes.Clear();
    }
    if( _attackHexes != null )
    {
      _attackHexes.Clear();
    }

    _defendHexes = null;
    _attackHexes = null;

    _deadBuildingHexesNew = null;
  }

  public override void InitializeWinCondition( PlayerController player,
                                               PlayerController opponent )
  {
    MissionHexStronghold missionStronghold = null;  // This is the hex MissionDataMod for the Player Castle.

    HexController[] allHexes = HexBoard.GetAllHexes();
    for( int i = 0; i < allHexes.Length; ++i )
    {
      if( allHexes[ i ] == null )
        continue;

      missionStronghold = allHexes[ i ].GetComponent<MissionHexStronghold>();
      if( missionStronghold == null )
        continue;

      // The defender and attacker checks are independent, so a hex naming the player in both roles
      // joins both lists.
      if( missionStronghold.DefenderId == player.Data.ID )
      {
        _defendHexes.Add( allHexes[ i ] );

        UnitEnterSwitcher switcher;
        // The banner goes on the switcher found at the stronghold's position; a hex without a
        // switcher still counts as a defend hex.
        if( HexBoard.TryGetSwitcher( missionStronghold.transform.position , out switcher ) )
        {
          LoadPlayerStrongholdBanner( switcher.gameObject, player );
        }
      }

      if( missionStronghold.AttackerId == player.Data.ID )
      {
        _attackHexes.Add( allHexes[i] );
      }
    }

    base.InitializeWinCondition( player, opponent );

    // Assigned after the base call, so it overrides any value the base set.
    _bitShiftedPlayerIdToScoreOn      = BitShiftPlayerId( opponent.Data.ID ); // Scoreboard will update for your opponent. 
  }

  protected override IList<HexController> FindGoalHexes()
  {
    // A copy of the attack list, so adding defend hexes to the result leaves _attackHexes
    // untouched.
    List<HexController> hexsNew = new List<HexController>( _attackHexes );

    foreach( var hex in _defendHexes )
    {
      if (ContainsUnitWithPlayerId (hex, _player.Data.ID))
      {
        continue;											// only include non-player defend hexes
      }
      hexsNew.Add( hex );									// defend hex w/o player.ID unit.
    }
    return hexsNew;
  }

  public override float GetHexWeight( HexController hex )
  {
    float fWeight = 0.0f;
    if( IsGoalHex( hex ) )
    {
      // With a goal of 5 and a score of 2, the weight is 5/(5-2), about 1.67. The score is capped
      // at goal-1, so the divisor stays at least 1 and the weight peaks at 5 once the score
      // reaches 4. An empty hex is weighted 4 times more, and every result is scaled by 10.
      fWeight = (float)_goalLimit / (float)(_goalLimit - Mathf.Min( _player.Data.Score, _goalLimit - 1 ));
      if( hex.Data.IsEmpty )
      {
        fWeight *= 4f;
      }
    }
    return fWeight * 10f;
  }

  public override float GetHexWeight( HexController hex, UnitController unit )
  {
    // A flying unit gets a flat 0.1 for any goal hex; other hexes fall through to the plain
    // weight, which is 0 for non-goal hexes.
    if( IsGoalHex( hex ) && unit.IsFlying )
    {
      return 0.1f;
    }
    else
    {
      return GetHexWeight( hex );
    }
  }

  public override bool WillScoreThisTurn( UnitController unit )
  {
    if( unit == null )
      return false;

    // A unit on any defend hex counts whether flying or not, while on an attack hex only ground
    // units count, matching CoroutineScoreTurn.
    return 
      _defendHexes.Contains(unit.CurrentHex) ||														    // return true if it's a define hex
      (_attackHexes.Contains(unit.CurrentHex) && !unit.IsFlying ) ||                                    // return true if scoring hex and not flying
      base.WillScoreThisTurn( unit );                                                                   // true if unit scores this turn.
  }

  protected override bool NeedToUpdateDistanceMaps()
  {
    return true;
  }

  public override IEnumerator CoroutineScoreTurn()
  {
    List<HexController> buildingsToRaze = new List<HexController>();

    UnitController unitOnHex = null;
    // Only attack hexes holding a non-flying unit of this player are razed; defend hexes never add
    // score here.
    foreach( var hex in _attackHexes )
    {
      if( ContainsUnitWithPlayerId( hex, _player.Data.ID ) )
      {
        unitOnHex = hex.Data.CurrentUnit;
        if( unitOnHex != null && !unitOnHex.IsFlying )
        {
          buildingsToRaze.Add( hex );
        }
      }
    }

    // With nothing to raze, the turn ends without touching the score.
    if( buildingsToRaze.Count == 0 )
      yield break;

    // Score me damnit
    _player.Data.Score += buildingsToRaze.Count;
    // The score rises by one per razed building before this refresh, so two captured attack hexes
    // add 2.
    GameUIManager.Instance.UpdateScoreForPlayer( _player );

    int i = 0;
    while( i < buildingsToRaze.Count )
    {
      // Each razed hex leaves the goal and attack lists so it can't score again; a missing entry
      // is only logged.
      if( !_goalHexes.Remove( buildingsToRaze[i] ) )
      {
        DebugBehaviour.LogWarning( string.Format( "{0} not found in goal hexes...", buildingsToRaze[i] ) );
      }

      if( !_attackHexes.Remove( buildingsToRaze[i] ) )
      {
        DebugBehaviour.LogWarning( string.Format( "{0} not found in attack hexes...", buildingsToRaze[i] ) );
      }

      _deadBuildingHexesNew.Add( buildingsToRaze[i] );

      // Every raze sequence runs on the persistent object, but only the last one is waited on
      // before the scoring coroutine continues.
      if (i == buildingsToRaze.Count - 1)
        yield return PersistentGameObject.Instance.StartCoroutine( CoroutineRazeBuilding( buildingsToRaze[i] ) );
      else
        PersistentGameObject.Instance.StartCoroutine( CoroutineRazeBuilding( buildingsToRaze[i] ) );

      ++i;
    }
    yield return null;
  }

  public override bool ShouldAdvance( UnitController unit, HexController evacuatedHex )
  {
    // Units standing on one of the player's defend hexes never advance.
    if( _defendHexes.Contains( unit.CurrentHex ) )
    {
      return false;
    }
    return base.ShouldAdvance( unit, evacuatedHex );
  }

  /// <summary>
  /// Static, so it works only from components on the hex and touches no lists.
  /// </summary>
  protected static IEnumerator CoroutineRazeBuilding( HexController hex ) 
  {
    if( hex == null )
      yield break;

    TerrainBuilding buildingComp = hex.GetComponent<TerrainBuilding>();
    // Without a building component nothing is shown or removed.
    if( buildingComp == null )
    {
      DebugBehaviour.LogWarning( string.Format( "Unable to locate building mod on {0}", hex ) );
      yield break;
    }

    MissionHexDestroy missionHex = hex.GetComponent<MissionHexDestroy>();
    if( missionHex == null )
    {
      DebugBehaviour.LogWarning( string.Format( "Unable to locate mission mod on {0}", hex ) );
    }

    AudioController.Play( SoundHookID.Building_Burning );
    EffectFactory.Create( EffectType.BuildingFire, hex.transform.position );

    CameraController.Instance.ShakeCamera( 0.2f, 1f );

    // The fire plays for 0.6 seconds before the razed look is put in place.
    yield return new WaitForSeconds( 0.6f );

    EffectBase razedEffect = EffectFactory.Create( EffectType.RazedBuildingPassive, hex.transform.position );
    razedEffect.transform.parent = buildingComp.transform;

    UnitEnterSwitcher switcher = null;
    if( !HexBoard.TryGetSwitcher( hex.transform.position, out switcher ) )
    {
      DebugBehaviour.LogWarning( "Unable to find UnitEnterSwitcher on hex geometry" );
    }
    else
    {
      // The switcher's existing children are hidden, and a razed-building prefab loaded from
      // Resources is added in their place.
      NGUITools.SetActiveChildren( switcher.gameObject, false );
      GameObject newBuilding = NGUITools.AddChild( switcher.gameObject, Resources.Load<GameObject>( "Prefabs/Terrain/RazedBuilding" ) );
      newBuilding.isStatic = true;
    }
    // Once the building component has been found it is always destroyed, and the mission component
    // is destroyed too when present.
    GameObject.Destroy( buildingComp ); 
    if( missionHex != null )
    {
      GameObject.Destroy( missionHex );
    }
  }

  // puts the owner's faction banner texture onto the stronghold.
  private void LoadPlayerStrongholdBanner( GameObject stronghold, PlayerController owner )
  {
    DebugBehaviour.Log("Loading Stronghold: " + stronghold.name + " Owner: " + owner.Data.PlayerName); 
	
    // The banner applies only when a SkirmishStronghold exists under the object; the texture path
    // is built from the owner's faction.
    SkirmishStronghold skirmish = stronghold.GetComponentInChildren<SkirmishStronghold>();
    if( skirmish != null )
    {
      _strongholdBannerTexture           = Resources.Load<Texture2D>( string.Format( "Textures/Factions/StrongholdBanner-{0}", owner.Data.Faction ) );
      skirmish.SetStrongholdTextureColoring( _strongholdBannerTexture, owner.Data.TintColor );
    }
  }
}

/*
 * Hex-destruction win condition whose raze is a longer, input-locked sequence. It explodes the
 * Gatehouse found at setup, then shakes the camera in fading steps.
 */
using UnityEngine;
using System.Collections;
using System.Xml.Linq;


public class WinConditionU2Offense : WinConditionDestroyHexes                   // U2 operation
{
  private Gatehouse _foundry;


  public WinConditionU2Offense( XElement xmlElement )
    : base( xmlElement )
  {
  }

  public override void InitializeWinCondition( PlayerController player, PlayerController opponent )
  {
    // The Gatehouse is looked up before base initialization; if the scene has none, null is what
    // reaches the raze.
    _foundry = GameObject.FindObjectOfType<Gatehouse>();
    base.InitializeWinCondition( player, opponent );
  }


  protected override IEnumerator CoroutineRazeBuilding( HexController hex )
  {
    if( _deadBuildingHexes != null )
    {
      _deadBuildingHexes.Add( hex );
    }

    // Input stays off through the explosion and about 3.5 seconds of shakes, falling from 0.2 to
    // 0.01 in strength, and is only turned back on at the end.
    InteractionManager.Instance.SetInputEnabled( false );
    yield return PersistentGameObject.Instance.StartCoroutine( CoroutineRazeImportantBuilding( hex, _foundry, SoundHookID.Building_GateExplodes ) );
    CameraController.Instance.ShakeCamera( 0.2f, 0.5f );
    yield return new WaitForSeconds( 0.5f );

    CameraController.Instance.ShakeCamera( 0.12f, 0.5f );
    yield return new WaitForSeconds( 0.5f );

    CameraController.Instance.ShakeCamera( 0.08f, 0.5f );
    yield return new WaitForSeconds( 0.5f );

    CameraController.Instance.ShakeCamera( 0.05f, 0.5f );
    yield return new WaitForSeconds( 0.5f );

    CameraController.Instance.ShakeCamera( 0.02f, 0.5f );
    yield return new WaitForSeconds( 0.5f );

    CameraController.Instance.ShakeCamera( 0.01f, 0.5f );
    yield return new WaitForSeconds( 1f );
    InteractionManager.Instance.SetInputEnabled( true );
  }
}

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Exceptional <see cref="UnitController"/> script for abilities that allow abnormal movement, attached automatically if the unit 
/// possess the <see cref="UAD.UnitAbilitiesFlagsData"/> data.  This <see cref="UnitAbilityBurrow"/> ability is specifically designed to
/// override the movement logic of the <see cref="UnitController"/> where if it's being acted upon (a move command card is used)
/// it will override <see cref="UnitController.CoroutineMoveUnit"/> with its own by invoking <see cref="IOverrideMovement"/> interface function
/// <see cref="UnitAbilityBurrow.CoroutineOverrideMovement(UnitController, HexController)"/>.
/// </summary>
public class UnitAbilityBurrow : UnitAbilityBase, IOverrideMovement
{
  public override string IconSpriteName { get { return "icon_Burrow"; } }
  private ModifierMovement _movementOverrideMod;

  protected override void OnPhaseBegin(PhaseBase action)
  {
    PhaseMove phaseMove = action as PhaseMove;
    // Mobility phases, including any that derive from PhaseMove, never unblock the burrow
    // override.
    if (phaseMove == null || action is PhaseMobility)
      return; // Only move can work on metamorphisis ;)
  
    if (_unit != null && _movementOverrideMod != null)
      _movementOverrideMod.Blocked = false;
  }

  protected override void OnPhaseEnded(PhaseBase action)
  {
    PhaseMove phaseMove = action as PhaseMove;
    if (phaseMove == null || action is PhaseMobility)
      return; // Only move can work on metamorphisis ;)

    if (_unit != null && _movementOverrideMod != null)
      _movementOverrideMod.Blocked = true;
  }

  public override void ModifierDestroyed(ModifierBase removedMod)
  {
    // The reference is dropped so that OverridesMovement returns false once the modifier is gone.
    if (removedMod == _movementOverrideMod)
      _movementOverrideMod = null;
  }

  public IEnumerator CoroutineOverrideMovement(UnitController unit, HexController destination)
  {
    if (unit == null)
    {
      DebugBehaviour.LogWarning("unit is null");
      yield break;
    }

    if (destination == null)
    {
      DebugBehaviour.LogWarning("destination is null");
      yield break;
    }

    if (unit != _unit)
    {
      DebugBehaviour.LogWarning("Unit does not match THIS unit");
      yield break;
    }

    // Moves to adjacent hexes are not handled by this coroutine and take the normal movement path.
    if (!HexHelper.AreAdjacentHexes(unit.CurrentHex, destination))
    {
      // Create a hex set that includes all the hexes that the unit could end up in OTHER THAN where they are now ;)
      var searchSpace = new HashSet<HexController>(HexBoard.GetAllHexes().Where((HexController hex) =>
      {
        // Pathing runs over every hex the unit could enter, so occupied hexes and obstacles on the
        // way are ignored underground.
        return hex != null && hex.CanUnitEnter(unit);
      }));

      // Hide the blob shadow here ;)
      var blobShadow = unit.UnitView.GetComponentInChildren<UnitBlobShadowController>();
      if (blobShadow == null)
        DebugBehaviour.LogWarning("Unable to find BlobShadowController for : " + unit);
      else
        blobShadow.gameObject.SetActive(false);

      // Waits one frame so the hidden shadow and other visual changes take effect before the
      // animation starts.
      yield return null; // Ensure this can take effect ;)

      // Change the animation, burrow doesn't have same animation unfortunately :(.
      unit.UnitView.SetUnitAnimation(UnitSingleAnimController.UnitAnimationState.Run);

      EffectFactory.Create(EffectType.DoombringerBurrow, transform.position); // Where it's burrowing from!
      AudioController.Play(SoundHookID.Unit_DoomBringer_Burrow);

      // Add a delay here to picture the unit going underground ;)
      yield return new WaitForSeconds(1f);

      if (unit.UnitView != null)
        unit.UnitView.SetModelVisibility(false);


      // Started on the persistent object so the movement keeps going even if this component stops
      // its own coroutines.
      Coroutine moveCoroutine = PersistentGameObject.Instance.StartCoroutine(unit.CoroutineMoveUnitRaw(MovementLogic.GetPathFromHexToHex(unit.CurrentHex, destination, searchSpace, true)));

      AudioController.Play(SoundHookID.Unit_DoomBringer_Tunnel, true);

      PlayerController owner = GameController.Instance.GetPlayerForID(unit.UnitData.PlayerID);
      // The camera follows the unit only when a remote player moves it.
      if (owner != null && !owner.IsLocalPlayer)
        PersistentGameObject.Instance.StartCoroutine(CameraController.Instance.CoroutineTrackUnit(unit));

      yield return moveCoroutine; // Wait for path to finish movement (and thus animation>


      if (unit.UnitView != null)
        unit.UnitView.SetModelVisibility(true);

      AudioController.Stop(SoundHookID.Unit_DoomBringer_Tunnel);
      AudioController.Play(SoundHookID.Unit_DoomBringer_Emerge);
      EffectFactory.Create(EffectType.DoombringerEmerge, transform.position); // Where it emerged!

      if (blobShadow != null)
        blobShadow.gameObject.SetActive(true);
    }
  }

  public bool OverridesMovement(HexController hexSource, HexController hexDestination)
  {
    if (hexSource == null || hexDestination == null || _unit == null)
      return false;

    // Only override movement if the modifier is available and the hexes are not adjacent ;)
    return _movementOverrideMod != null && !HexHelper.AreAdjacentHexes(hexSource, hexDestination);
  }

  public UnitSingleAnimController.UnitAnimationState GetAnimationForMove(UnitController unit, HexController destination)
  {
    return (unit != null && OverridesMovement(unit.CurrentHex, destination)) ? 
      UnitSingleAnimController.UnitAnimationState.Heroic : 
      UnitSingleAnimController.UnitAnimationState.Run;
  }

  protected override void Initialize()
  {
    base.Initialize();
    AddNewModifier();
  }

  private void AddNewModifier()
  {
    // Do not increase move distance (the necessary effect of this ability)
    _movementOverrideMod = ModifierMovement.Create(_unit, 0, -1, true, true, this);
    _movementOverrideMod.Blocked = true;
    AddModifier(_movementOverrideMod);
  }

}

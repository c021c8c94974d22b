using UnityEngine;

/// <summary>
/// Ability that will automatically activate the unit that it's attached to as long as there is atleast one other unit that is
/// both activated and within the same faction's section (left, right, left-center, right-center, back).
/// There is no command card required to use this ability, unlike the standard units, so
/// the actual activation happens right after the PhaseCommand (when the card is played) ends.
/// </summary>
public class UnitAbilityAutomaton : UnitAbilityBase
{
  [SerializeField]
  private bool _activatedViaAutomaton;

  public override string IconSpriteName { get { return "icon_Automaton"; } }

  // This is whether this unit was activated by this ability or not.
  // It'll be true ONLY if this ability actually caused it to be activated.
  // Otherwise, if it was activated through normal command card means then it will be false.
  public bool AutoActivated { get { return _activatedViaAutomaton; } }

  /// <summary>
  /// Activation is tested at the end of the command phase because only then are the played card and
  /// the normally activated units known.
  /// </summary>
  protected override void OnPhaseEnded(PhaseBase action)
  {
    base.OnPhaseEnded(action);

    if (_unit == null)
      return;

    if (action is PhaseCommand && WillAutoActivate( (action as PhaseCommand) ))
      _activatedViaAutomaton = AutoActivate();
    else if (action is PhaseEndTurn)
      _activatedViaAutomaton = false;
  }

  private bool WillAutoActivate(PhaseCommand phaseCommand)
  {
    if (phaseCommand == null)
      return false;

    var player = GameController.Instance.CurrentPlayer; // GameController will know this well before command ends
    if (player == null || player.Data.ID != _unit.UnitData.PlayerID)
      return false; // Must be the correct player's control to auto activate ;)

    var cmd = GameController.Instance.PlayedCommandCard; // GameController knows what the played card was before COMMAND end stage.
    if (cmd == null || !CommandCardBase.IsTypeIDStandard(cmd.TypeID))
      return false; // Must have been an attack/heroic/recruit card and NOT a skirmish/loyalty/upgrade card.

    if (!ContainsActivatedUnit( (HexBoard.HexSection)HexBoard.GetSectionMaskForHex(_unit.CurrentHex.Data), _unit.UnitData.PlayerID))
      return false; // There must be another unit activated in the same faction section else it won't auto activate ;)

    return true;
  }

  private bool AutoActivate()
  {
    if (_unit.IsActivated) // Automaton cannot activate if it's already activated ;)
      return false;
    // Checked a second time here, just before activation, because WillAutoActivate and this call
    // are separate steps.
    if (!ContainsActivatedUnit((HexBoard.HexSection)HexBoard.GetSectionMaskForHex(_unit.CurrentHex.Data), _unit.UnitData.PlayerID))
      return false; // There must be another unit activated in the same faction section else it won't auto activate ;)

    EffectFactory.Create(EffectType.Automaton, _unit.transform.position);
    AudioController.Play(SoundHookID.Ability_Automaton);
    _unit.ActivateUnit();
    return true;
  }

  /// <summary>
  /// This function will search for any activated unit in a certain section of the board for a certain player.
  /// The point of this is to <b>not</b> look at any units that are auto activated through this ability (otherwise chains are created).
  /// </summary>
  /// <param name="section">The section of the board to look for units.</param>
  /// <param name="playerId">The Player ID that we're focusing on.</param>
  /// <returns>True if we have an activated unit that <b>is not AUTO</b> activated in this ability for the player and section requested.</returns>
  private static bool ContainsActivatedUnit(HexBoard.HexSection section, int playerId)
  {
    // Every activated unit of the player is gathered first, then reduced to the requested section,
    // because a hex may lie in several sections.
    var allActivated = UnitManager.FindUnits((UnitController unit) =>
    {
      return unit != null && unit.UnitData.PlayerID == playerId && unit.IsActivated;
    });
    if (allActivated == null || allActivated.Count == 0)
      return false;

    UnitAbilityAutomaton associatedAbility = null;
    foreach(var unit in allActivated)
    {
      if (unit.CurrentHex == null)
        continue;

      byte sectionMask = HexBoard.GetSectionMaskForHex(unit.CurrentHex.Data);
      // Works as a bitmask test: the unit counts when any section bit it occupies overlaps the
      // requested one.
      if ((sectionMask & (byte)section) == 0)
        continue;

      // Determine if the unit doesn't have this ability OR if it does have this ability
      // that the ability was not auto activated ;)
      associatedAbility = unit.GetComponent<UnitAbilityAutomaton>();
      // Units that were auto-activated are skipped, so an automaton is never triggered by another
      // automaton, and no chain of activations can form.
      if (associatedAbility == null || !associatedAbility.AutoActivated)
        return true;
    }

    return false;
  }

}

using UnityEngine;

/// <summary>
/// Ability for clarity, this allows the attacking unit to attack adjacent units with a range of 1.
/// This ability is added to the <seealso cref="UnitController"/> when present IF that unit possess the <see cref="UAD.UnitAbilitiesFlagsData"/> ability.
/// </summary>
public class UnitAbilityBattleMaster : UnitAbilityBase
{
  /// <inheritdoc/>
  public override string IconSpriteName { get { return "icon_BattleMaster"; } }

  /// <inheritdoc/>
  public override bool Hidden { get { return true; } }

  protected override void Initialize()
  {
    base.Initialize();

    _unit.UnitCombatAttackerBegin += OnCombatBegin;

    // The line-of-sight modifier is permanent: units and blocking terrain never block this unit's
    // attacks.
    AddModifier(ModifierIgnoreLineOfSight.Create(_unit, LineOfSightFlags.Units | LineOfSightFlags.BlockingTerrain, this));
  }

  // Called by the combat unit
  private void OnCombatBegin(UnitController unit, UnitController enemy)
  {
    // NOTE: Don't need to dissociate in combat finish, units are dissociated before this ability event SHOULD normally happen.
    if (enemy == null)
      return;
    // Is it adjacent?

    var thisSpace = _unit.CurrentHex;
    var targetSpace = enemy.CurrentHex;
    // Only against adjacent enemies does the unit fight as a melee unit with radius 1; otherwise
    // its ranged stats stay as they are.
    if (HexHelper.AreAdjacentHexes(thisSpace, targetSpace))
    {
      // We're going to get what we wanted ;)
      _unit.UnitData.IsRanged = false;
      _unit.UnitData.AttackRadius = 1;
    }
  }

  protected override void OnPhaseEnded(PhaseBase action)
  {
    // Every phase end resets the unit to fixed ranged stats of radius 4 and IsRanged true, which
    // undoes the melee switch made for adjacent combat.
    base.OnPhaseEnded(action);

    _unit.UnitData.AttackRadius = 4; // NOTE: We know it's a medic attack radius;
    _unit.UnitData.IsRanged = true; // NOTE: We know the Medic is ranged ;)
  }
}

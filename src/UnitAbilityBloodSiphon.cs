using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Ability that will allow a stronger Uthuk unit to sacrafice one health of a different Uthuk unit (any in the hierarchy) and put
/// that one health (capped to max health, so healing can be easily nullified and only damage will be applied) on the Uthuk unit
/// with this ability added (ability <seealso cref="UAD.UnitAbilitiesFlagsData"/>). This sacrifice happens via <see cref="CoroutinePerformSiphon"/>.
/// If there is no Uthuk unit to sacrafice, then this ability won't trigger (also applies to the case where this one unit is already maxed out health).
/// </summary>
public class UnitAbilityBloodSiphon : UnitAbilityBase
{
  /// <inheritdoc/>
  public override string IconSpriteName { get { return "icon_BloodSiphon"; } }

  /// <inheritdoc/>
  public override string ModifierTitle { get { return Localization.Get("Ability_BloodSiphon_Title"); } }

  /// <inheritdoc/>
  public override string ModifierDescription { get { return Localization.Get("Ability_BloodSiphon_Description"); } }

  /// <summary>
  /// Performs the blood siphon ability from another Uthuk unit for the unit in this instance of the ability.
  /// </summary>
  /// <returns>Coroutine IEnumeration object.</returns>
  public IEnumerator CoroutinePerformSiphon()
  {
    UnitController targetUnit = null;
    // Stops early when the unit is at full health or has no other matching unit, and then nothing
    // is shown and no health is taken.
    if (!CanUseAbility(out targetUnit))
      yield break;

    // Wait for camera to focus on the non active unit.
    yield return PersistentGameObject.Instance.StartCoroutine(CameraController.Instance.CoroutineAnimateFocusWorldPositionTo(targetUnit.transform.position, 0.85f));

    // Create a frenzy particle for the damaged target unit and destroy it (healing by negative)
    UnitViewSquad defenderSquad = targetUnit.GetComponent<UnitViewSquad>();
    if (defenderSquad != null)
    {
      // Mathf.Min caps the count at 1 model, and a target with 0 HP gets no frenzy particles.
      List<UnitSingleAnimController> defenderModels = targetUnit.GetComponent<UnitViewSquad>().GetNextUnits(Mathf.Min(1, targetUnit.UnitData.CurrentHP));
      if (defenderModels != null)
      {
        for (int i = 0; i < defenderModels.Count; ++i)
        {
          if (defenderModels[i] != null)
            SpawnFrenzyParticleOnUnit(defenderModels[i].gameObject);
        }
      }
    }
    else
      SpawnFrenzyParticleOnUnit(targetUnit.gameObject);

    // Play the particle for the lore power.
    AudioController.Play(SoundHookID.LorePower_Uthuk_BloodSacrificeHit);
    // Fire...
    EffectFactory.Create(EffectType.BloodSiphon, targetUnit.gameObject.transform.position);

    // Negative healing used as damage, taking 1 HP from the target without any combat; it is
    // started and not awaited, so the visuals overlap it.
    StartCoroutine(targetUnit.CoroutineApplyDamageOutOfCombat(-1));
    // Wait for fire to reach...
    yield return new WaitForSeconds(1.5f);

    // Wait for camera to focus on active unit.
    yield return PersistentGameObject.Instance.StartCoroutine(CameraController.Instance.CoroutineAnimateFocusWorldPositionTo(transform.position, 0.85f));

    // Burst the fire effect :)
    AudioController.Play(SoundHookID.LorePower_Uthuk_BloodSacrificeHeal);
    EffectFactory.Create(EffectType.BloodSiphonHeal, transform.position, Faction.Uthuk);

    // Shake the cam.
    CameraController.Instance.ShakeCamera(0.08f);

    // Heals 1 HP, which is the same amount drained from the target.
    StartCoroutine(_unit.CoroutineHealUnit(1));

    yield return new WaitForSeconds(1.5f);
  }

  /// <summary>
  /// Helper function to spawn a frenzy particle effect for a given target unit.
  /// </summary>
  /// <param name="targetUnit">The target Game Object for the target unit.</param>
  private void SpawnFrenzyParticleOnUnit(GameObject targetUnit)
  {
    // Find the effects spawn for the targetUnit
    UnitSingleEffectsSpawn effectsSpawn = targetUnit.GetComponentInChildren<UnitSingleEffectsSpawn>();
    if (effectsSpawn != null)
      effectsSpawn.SpawnSpecialParticles(EffectType.FrenzyDeathEnemy);
  }

  private bool CanUseAbility(out UnitController target)
  {
    target = null;
    // NOTE: This is specifically for Uthuk (since that's the only faction this ability is associated with) and it'll national search ALL Uthuk units outside of this group ;)
    if (_unit == null || _unit.UnitData.CurrentHP == _unit.UnitData.MaxHP)
      return false;
    
    IEnumerable<UnitController> units = GameController.Instance.GetPlayerForID(_unit.UnitData.PlayerID).GetAllUnits();
    if (units == null)
      return false;

    // First find all uthuk units that aren't this one ;)
    IEnumerable<UnitController> uthukUnits = units.Where((UnitController unit) => { return unit != _unit && unit.UnitData.UnitID == UnitData.UnitType.Uthuk_BloodHarvester; });
    if (uthukUnits == null || uthukUnits.Count() <= 0)
      return false;

    // When several units are eligible, one of them is picked at random.
    target = uthukUnits.GetRandomElementFENVIBEX<UnitController>();
    return true;
  }
}

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Base class that all addable unit abilities inherit from.
/// </summary>
public class UnitAbilityBase : MonoBehaviour, IModifierSource
{
  [SerializeField]
  protected string Name;
  [SerializeField]
  protected string Description;

  /// <summary>
  /// Default constructor.
  /// </summary>
  public UnitAbilityBase()
  { }

  /// <summary>
  /// Quick access to the icon for the base unit ability.
  /// </summary>
  public virtual string IconSpriteName { get { return string.Empty; } }

  /// <inheritdoc/>
  public virtual string ModifierTitle { get { return Localization.Get(Name); } }

  /// <inheritdoc/>
  public virtual string ModifierDescription { get { return Localization.Get(Description); } }

  /// <summary>
  /// Determines if the modifier for this ability should be removed after it's displayed.
  /// </summary>
  /// <param name="mod">The modifier to determine if it should be destroyed.</param>
  /// <returns>True if it should be destroyed, otherwise false.</returns>
  public virtual bool DestroyModifierAfterDisplay(ModifierBase mod) { return false; }

  /// <inheritdoc/>
  public virtual bool WillHaveCombatEffect(CombatResults combat) { return false; }

  /// <inheritdoc/>
  public virtual IEnumerator CoroutineDisplayEffect(CombatResults combat)
  {
    yield return null;
  }

  /// <inheritdoc/>
  public virtual void ModifierDestroyed(ModifierBase removedMod)
  {
    // Drops every entry for the destroyed modifier, so RemoveModifiers never destroys it a second
    // time.
    _appliedModifiers.RemoveAll((ModifierBase obj) => { return obj == removedMod; });
  }

  public virtual bool Hidden { get { return false; } }

  protected virtual void Awake()
  {
    // Subscribes to phase events before Initialize runs, so subclasses may rely on OnPhaseBegin
    // and OnPhaseEnded from the start.
    RegisterForActions();
    Initialize();
  }

  public List<ModifierBase> Modifiers { get { return _appliedModifiers; } }

  protected virtual void OnPhaseBegin(PhaseBase action)
  { }

  protected virtual void OnPhaseEnded(PhaseBase action)
  { }

  protected List<ModifierBase> _appliedModifiers;
  protected UnitController _unit;

  protected virtual void Initialize()
  {
    _unit = GetComponent<UnitController>();

    // A new, empty list is made on every Initialize, so modifiers must only be added after
    // base.Initialize.
    _appliedModifiers = new List<ModifierBase>();
  }
  protected virtual void Shutdown()
  { }

  protected virtual void RegisterForActions()
  {
    // Unsubscribing first guarantees a repeated registration never delivers each phase event
    // twice.
    UnregisterForActions(); // Clear any existing registration ;)

    var ctrl = GameController.Instance;
    if (ctrl != null)
    {
      ctrl.PhaseBegan += OnPhaseBegin;
      ctrl.PhaseEnded += OnPhaseEnded;
    }
  }

  protected void UnregisterForActions()
  {
    var ctrl = GameController.Instance;
    if (ctrl != null)
    {
      ctrl.PhaseBegan -= OnPhaseBegin;
      ctrl.PhaseEnded -= OnPhaseEnded;
    }
  }

  protected virtual void OnDestroy()
  {
    // Order: phase events stop first, then the modifiers are destroyed, and Shutdown runs last,
    // after both.
    UnregisterForActions();

    RemoveModifiers();

    Shutdown();
  }

  /// <summary>
  /// Addes a new modifier to the list of applied modifiers in this ability.
  /// </summary>
  /// <param name="newMod">The new modifier to be added in this ability.</param>
  protected void AddModifier(ModifierBase newMod)
  {
    if (newMod != null)
      _appliedModifiers.Add(newMod);
  }

  protected void RemoveModifiers()
  {
    // Clear out valid modifiers
    if (_appliedModifiers == null) // For some reason I need this for MC unit.
      return;
    for (int i = 0; i < _appliedModifiers.Count; ++i)
    {
      if (_appliedModifiers[i] != null)
      {
        // Entries are set to null before Clear so that nothing in the list points to a destroyed
        // modifier while the loop is still running.
        Destroy(_appliedModifiers[i]);
        _appliedModifiers[i] = null;
      }
    }
    _appliedModifiers.Clear();
  }

  protected bool IsUnitValid()
  {
    // An ability counts as usable only while its unit exists and is not dead.
    return _unit != null && !_unit.UnitData.IsDead;
  }

  protected static bool HasHeroicResult(CombatResults combat)
  {
    return combat != null && combat.IsValid() && combat.GetDieFaceCount(DieResult.Heroic) > 0;
  }
}

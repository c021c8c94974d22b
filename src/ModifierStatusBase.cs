/*
 * Base for status effects such as poison, stun and bleeding: each one is a modifier on the unit
 * and also the source of the modifiers it applies. On Start it runs its own parameterless
 * Initialize, which calls the subclass's AddModifiers and, unless AddEffectOnStartup is cleared,
 * AddBattleFieldEffect. DestroyModifier destroys every modifier in _appliedModifiers before
 * itself, and Shutdown removes the battlefield effect. The static RemoveStatusMod and AddStatusMod
 * remove or attach status components by type flag and total their lore cost.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class ModifierStatusBase : ModifierBase, IModifierSource, IModifierStatus
{
	[Flags]
	public enum StatusEffectTypes
	{
		Invalid = 0,
		Poison = 1,
		Stunned = 2,
		Bleeding = 4
	}

	public const int kDefaultCostToRemove = 2;

	protected string _name;
	protected string _description;
	protected string _removeInstructions;

	protected StatusEffectTypes _type;

	protected GameObject _battlefieldEffect;
	/// <summary>
	/// The icon for the effect to show in unit cards and other
	/// interfaces.
	/// </summary>
	virtual public string IconSpriteName
	{
		// Empty by default; subclasses override it with their icon name, which StatusIcon returns.
		get { return string.Empty; }
	}

	public string ModifierTitle { get { return _name; } }
	public string ModifierDescription { get { return _description; } }

	/// <summary>
	/// As a source, this never asks CoroutinePerform to destroy the modifier it displayed for.
	/// </summary>
	public bool DestroyModifierAfterDisplay(ModifierBase mod)
	{
		return false;
	}

	public StatusEffectTypes StatusType
	{
		get { return _type; }
	}

	public virtual IEnumerator CoroutineDisplayEffect(CombatResults results)
	{
		yield return null;
	}

	public void ModifierDestroyed(ModifierBase destroyed)
	{
	}

	public virtual bool WillHaveCombatEffect(CombatResults combat)
	{
		return true;
	}

	public string StatusName
	{
		get { return _name; }
	}

	public string StatusIcon
	{
		get { return IconSpriteName; }
	}

	public string RemoveInstructions
	{
		get { return _removeInstructions; }
	}

	public GameObject GetGameObject()
	{
		return gameObject;
	}

	public void RemoveStatusEffect()
	{
		DestroyModifier();
	}

	/// <summary>
	/// Applied modifiers are destroyed first, so the modifiers created by this status do not
	/// outlive it.
	/// </summary>
	public override void DestroyModifier()
	{
		RemoveModifiers();
		base.DestroyModifier();
	}

	public virtual int LoreCostToRemove()
	{
		return kDefaultCostToRemove;
	}

	private void Start()
	{
		Initialize();
	}

	protected virtual void RemoveModifiers()
	{
		if (_appliedModifiers != null)
		{
			foreach (ModifierBase mod in _appliedModifiers)
			{
				Destroy(mod);
			}
		}


	}

[HideInInspector]
	public bool AddEffectOnStartup = true;
	/// <summary>
	/// This parameterless Initialize is a separate overload from
	/// ModifierBase.Initialize(IModifierSource) and does not call it.
	/// </summary>
	protected virtual void Initialize()
	{

		AddModifiers();
		if (AddEffectOnStartup)
		{
			AddBattleFieldEffect();
		}
	}

	protected override void Shutdown()
	{
		if (_battlefieldEffect != null)
		{
			Destroy(_battlefieldEffect);
		}
		base.Shutdown();
	}

	protected abstract void AddModifiers();

	/// <summary>
	/// Taking the reference by ref nulls the caller's field, so a second call with the same field
	/// does nothing.
	/// </summary>
	protected void SafeRemoveModifier(ref ModifierBase toRemove)
	{
		if (toRemove == null)
		{
			return;
		}
		Destroy(toRemove);
		toRemove = null;
	}

	protected List<ModifierBase> _appliedModifiers = new List<ModifierBase>();

	// I want this off the abstract class to make sure that all status types call this, but it needs to be overridden
	// as each status effect will need to modify the return value here...
	public virtual void AddBattleFieldEffect()
	{
		// This should not be used if an effect already exists
	}

	protected GameObject GetBattlefieldGameObject()
	{
		return gameObject;
	}

	/// <summary>
	/// Each set flag selects one component type, and every component of that type on the unit is
	/// removed and its LoreCostToRemove added. Example: Poison and Stunned on a unit with two
	/// poisons and one stun returns 3 and a cost of 6 if none overrides the default cost of 2.
	/// </summary>
	static public int RemoveStatusMod(UnitController unit, StatusEffectTypes typesToRemove, out int costToPay)
	{
		costToPay = 0;
		if (unit == null)
		{
			return 0;
		}

		int numModsRemoved = 0;

		if ((typesToRemove & StatusEffectTypes.Poison) != 0)
		{
			ModifierStatusPoisoned[] poisonedToRemove = unit.gameObject.GetComponents<ModifierStatusPoisoned>();
			foreach(ModifierStatusPoisoned poison in poisonedToRemove)
			{
				poison.RemoveStatusEffect();
				costToPay += poison.LoreCostToRemove();
				++numModsRemoved;
			}
		}

		if ((typesToRemove & StatusEffectTypes.Stunned) != 0)
		{
			ModifierStatusStunned[] stunnedToRemove = unit.gameObject.GetComponents<ModifierStatusStunned>();
			foreach (ModifierStatusStunned stun in stunnedToRemove)
			{
				stun.RemoveStatusEffect();
				costToPay += stun.LoreCostToRemove();
				++numModsRemoved;
			}
		}

		if ((typesToRemove & StatusEffectTypes.Bleeding) != 0)
		{
			ModifierStatusBleeding[] bloodRemoval = unit.gameObject.GetComponents<ModifierStatusBleeding>();
			foreach (ModifierStatusBleeding bleed in bloodRemoval)
			{
				bleed.RemoveStatusEffect();
				costToPay += bleed.LoreCostToRemove();
				++numModsRemoved;
			}
		}

		ConsoleNGUI.Log( "RemoveStatusMod: " + unit.gameObject.name + " TypesToRemove: " + typesToRemove + " NumRemoved: " + numModsRemoved + " LoreCost: " + costToPay );

		return numModsRemoved;
	}
	/// <summary>
	/// Adds one new component per set flag, even if the unit already has that status, and returns
	/// the summed removal cost in costToReturn; the new components initialize in their own Start,
	/// not here.
	/// </summary>
	static public int AddStatusMod(UnitController unit, StatusEffectTypes type, out int costToReturn)
	{
		costToReturn = 0;
		if (unit == null)
		{
			return 0;
		}

		int numModsAdded = 0;
		ModifierStatusBase mod = null;
		if ((type & StatusEffectTypes.Poison) != 0)
		{
			mod = unit.gameObject.AddComponent<ModifierStatusPoisoned>();
			costToReturn += mod.LoreCostToRemove();
			++numModsAdded;
		}

		if ((type & StatusEffectTypes.Stunned) != 0)
		{
			mod = unit.gameObject.AddComponent<ModifierStatusStunned>();
			costToReturn += mod.LoreCostToRemove();
			++numModsAdded;
		}

		if ((type & StatusEffectTypes.Bleeding) != 0)
		{
			mod = unit.gameObject.AddComponent<ModifierStatusBleeding>();
			costToReturn += mod.LoreCostToRemove();
			++numModsAdded;
		}

		return numModsAdded;
	}
}

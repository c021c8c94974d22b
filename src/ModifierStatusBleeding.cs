/*
 * Bleeding status: on initialization it fills in its localized texts and type, then through the
 * base applies a PreRoll modifier of one fewer die when the unit attacks and attaches a bleeding
 * visual effect to the unit. Without a UnitController on the object no die modifier is added.
 */
using UnityEngine;

public class ModifierStatusBleeding : ModifierStatusBase
{
	const int kDeltaDice = -1;

	override public string IconSpriteName
	{
		get { return "icon_Bleeding"; }
	}

	protected override void Initialize()
	{
		_name = Localization.Get("Mod_Bleeding_Title");
		_description = Localization.Get("Mod_Bleeding_Description");
		_removeInstructions = Localization.Get("Mod_Bleeding_Remove");
		_type = StatusEffectTypes.Bleeding;

		// Texts and type are set before the base runs so they are in place when modifiers and the
		// effect are added.
		base.Initialize();
	}

	protected override void AddModifiers()
	{
		UnitController unit = GetComponent<UnitController>();
		if (unit == null)
		{
			return;
		}
		_appliedModifiers.Add(ModifierCombatDieQuantity.Create(unit, ModifierTiming.PreRoll, kDeltaDice, ModifierCombatType.WhenAttacker, this));
	}

	public override void AddBattleFieldEffect()
	{
		// This guard keeps repeated calls from stacking a second effect.
		if (_battlefieldEffect != null)
		{
			// Already have one
			return;
		}

		base.AddBattleFieldEffect();

		EffectBase effect = EffectFactory.Create(EffectType.BleedingStatus, GetBattlefieldGameObject().transform.position, Faction.Uthuk);
		// Parenting with zero local offset makes the effect follow the unit.
		effect.transform.parent = GetBattlefieldGameObject().transform;
		effect.transform.localPosition = Vector3.zero;
		effect.transform.rotation = Quaternion.identity;
		_battlefieldEffect = effect.gameObject;
	}
}

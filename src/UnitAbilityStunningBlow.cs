/*
 * Heroic ability at PostDamage timing that stuns the defender. It needs a valid combat, a defender
 * without ModifierStatusStunned and a heroic result. The display plays the heroic animation;
 * halfway through, it shakes the camera, spawns the stun effect and adds ModifierStatusStunned,
 * then waits for that effect to finish.
 */
using System.Collections;
using UnityEngine;

public class UnitAbilityStunningBlow : UnitAbilityBase
{
	public override string IconSpriteName { get { return "icon_StunningBlow"; } }

	public override bool WillHaveCombatEffect(CombatResults combat)
	{
		if(combat == null || !combat.IsValid())
		{
			return false;
		}

		// cannot stun that which is already stunned
		ModifierStatusStunned stunMod = combat.Defender.GetComponent<ModifierStatusStunned>();
		// Skipping already stunned defenders stops a second ModifierStatusStunned component from
		// being added.
		if(stunMod != null)
		{
			return false;
		}

		return HasHeroicResult(combat);
	}

	public override IEnumerator CoroutineDisplayEffect(CombatResults combat)
	{
		EffectBase effect = EffectFactory.Create(EffectType.StunningBlow, combat.Attacker.transform.position, Faction.Daqan);
		AudioController.Play(SoundHookID.Ability_StunningBlow);

		float heroicAnimationDuration = combat.Attacker.UnitView.SetUnitAnimation(UnitSingleAnimController.UnitAnimationState.Heroic, true);

		// The hit lands halfway through the animation; a 1.2 second animation waits 0.6 seconds.
		float preHitTime = 0.5f * heroicAnimationDuration;

		yield return new WaitForSeconds(preHitTime);

		float shakeFactor = DamageLogic.GetCameraShakeFactor(combat);
		// A shake factor of 1 shakes at strength 1.3 for 0.2 seconds.
		CameraController.Instance.ShakeCamera(shakeFactor * 1.3f, 0.2f);
		effect = EffectFactory.Create(EffectType.StunStart, combat.Defender.transform.position);

		combat.Defender.gameObject.AddComponent<ModifierStatusStunned>();
		combat.CombatAnimationDisplayed = true;

		yield return StartCoroutine(EffectBase.CoroutineWaitForEffectCompletion(effect));
	}

	protected override void Initialize()
	{
		base.Initialize();

		AddNewModifier();
	}

	private void AddNewModifier()
	{
		// Create and add modifier to implement the ability on the unit that owns this ability.
		ModifierCombatHeroicAbility heroicAbilityMod = ModifierCombatHeroicAbility.Create(_unit, ModifierTiming.PostDamage, this);
		AddModifier(heroicAbilityMod);
	}
}

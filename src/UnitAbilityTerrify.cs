/*
 * Heroic ability at PreRetreat timing. When a valid combat rolled any heroic face, the display
 * plays the heroic animation and shakes the camera, scaled by the heroic count. It then forces two
 * retreats per heroic through RetreatLogic.
 */
using System.Collections;
using UnityEngine;

public class UnitAbilityTerrify : UnitAbilityBase
{
	public override string IconSpriteName { get { return "icon_Terrify"; } }

	public override bool WillHaveCombatEffect(CombatResults combat)
	{
		if(combat == null || !combat.IsValid())
		{
			return false;
		}

		return (combat.GetDieFaceCount(DieResult.Heroic) > 0);
	}

	public override IEnumerator CoroutineDisplayEffect(CombatResults combat)
	{
		EffectFactory.Create(EffectType.Terrify, combat.Attacker.transform.position, Faction.Uthuk);
		AudioController.Play(SoundHookID.Ability_Terrify);

		int numHeroics = combat.GetDieFaceCount(DieResult.Heroic);

		float shakeFactor = DamageLogic.GetCameraShakeFactor(combat);

		// we need to wait for the animation before doing the move
		float heroicAnimationDuration = combat.Attacker.UnitView.SetUnitAnimation(UnitSingleAnimController.UnitAnimationState.Heroic, true);
		
		// The animation is split 40/60: the shake starts at 40% and retreats begin after the other
		// 60%, so a 1 second animation waits 0.4 and then 0.6 seconds.
		yield return new WaitForSeconds(0.4f * heroicAnimationDuration);

		// A shake factor of zero or less means no shake.
		if(shakeFactor > 0.0f)
		{
			CameraController.Instance.ShakeCamera(shakeFactor * numHeroics, 0.4f * heroicAnimationDuration);
		}

		combat.CombatAnimationDisplayed = true;

		yield return new WaitForSeconds(0.6f * heroicAnimationDuration);

		// Two heroic faces give four retreats.
		int numRetreats = numHeroics * 2;
		combat.DieResultProcessing = DieResult.Heroic;
		yield return StartCoroutine(RetreatLogic.Instance.CoroutineRetreatSequence(combat, numRetreats));
	}

	protected override void Initialize()
	{
		base.Initialize();

		AddNewModifier();
	}

	private void AddNewModifier()
	{
		// Create and add modifier to implement the ability on the unit that owns this ability.
		ModifierCombatHeroicAbility heroicAbilityMod = ModifierCombatHeroicAbility.Create(_unit, ModifierTiming.PreRetreat, this);
		AddModifier(heroicAbilityMod);
	}
}

using System.Collections;
using UnityEngine;

public class UnitAbilitySuperiorTactics : UnitAbilityBase
{
	public override string IconSpriteName { get { return "icon_SuperiorTactics"; } }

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
		// Read before the retreat runs, because processing the heroics may change the die counts.
		int numRetreats = combat.GetDieFaceCount(DieResult.Heroic);

		EffectFactory.Create(EffectType.SuperiorTactics, combat.Attacker.transform.position, Faction.Daqan);
		AudioController.Play(SoundHookID.Ability_SuperiorTactics);

		// this animation needs to show even if the unit didn't cause any heroics
		yield return new WaitForSeconds(combat.Attacker.UnitView.SetUnitAnimation(UnitSingleAnimController.UnitAnimationState.Heroic, true));

		combat.DieResultProcessing = DieResult.Heroic;
		// One retreat per heroic die, e.g. 2 heroics force 2 retreats.
		yield return StartCoroutine(RetreatLogic.Instance.CoroutineRetreatSequence(combat, numRetreats));
		combat.CombatAnimationDisplayed = true;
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

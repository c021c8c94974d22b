using System.Collections;
using UnityEngine;

public class UnitAbilityVigilant : UnitAbilityBase
{
	public override string IconSpriteName { get { return "icon_Vigilant"; } }

	public override bool WillHaveCombatEffect(CombatResults combat)
	{
		if(combat == null || !combat.IsValid())
		{
			return false;
		}

		// vigilant gives the unit the ability to prevent Counter attacks from units adjacent to it.
		// so we check the defender's current hex against the attacker's current hex to see if they are adjacent to each other.
		return HexHelper.AreAdjacentHexes(combat.Defender.CurrentHex, combat.Attacker.CurrentHex);
	}

	public override IEnumerator CoroutineDisplayEffect(CombatResults combat)
	{
		if(combat == null || !combat.IsValid())
		{
			yield break;
		}

		AudioController.Play(SoundHookID.Ability_Vigilant);
		EffectFactory.Create(EffectType.Vigilant, _unit.transform.position, GameController.Instance.GetPlayerForID(_unit.UnitData.PlayerID).Data.Faction);

		// Artificial delay to extend the amount of time space bar can be held down for at beginning of combat.
		yield return new WaitForSeconds(0.5f);
	}

	protected override void Initialize()
	{
		base.Initialize();

		// Create and add modifier to implement the ability
		AddNewModifier();
	}

	private void AddNewModifier()
	{
		// Create and add modifier to implement the ability
		ModifierCombatNoCounterAttacks mod = ModifierCombatNoCounterAttacks.Create(_unit, ModifierCombatType.WhenAttacker, this);
		AddModifier(mod);
	}
}

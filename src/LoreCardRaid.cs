using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Offensive card: one friendly unit that can still attack strikes and is gone before the enemy
/// can answer. Until the end of the turn, units it attacks cannot counter attack.
/// </summary>
public class LoreCardRaid : LoreCardSelectUnitBase, ILoreAdhoc
{
	public LoreCardRaid()
	{
		_typeID = LoreCardID.Bandits_Raid;
		_playType = LoreCardPlayType.Offensive;
		_phaseIcon = "PhaseCombat";
		_fxTextKey = "Effect_Raid";
		Cost = 2;
	}

	#region ILoreAdhoc

	public float CalculateBestScore()
	{
		UnitController unitTarget;
		float bestScore = GetBestScoreTargetPairAI(AIBaseLogic.GetHexScoreForUnit, out unitTarget);
		Target = unitTarget;
		return bestScore;
	}

	void ILoreAdhoc.Reset()
	{
		Reset();
	}

	#endregion

	#region LoreCardSelectUnitBase Overrides

	public override bool CanLoreCardBePlayed()
	{
		// The raid only matters for attacks still to come this combat phase.
		return base.CanLoreCardBePlayed() && GameController.Instance.CurrentPhase is PhaseAttack;
	}

	public override bool CanBePlayedOnUnit(UnitController target)
	{
		return base.CanBePlayedOnUnit(target) && target.CanAttack();
	}

	protected override void ApplyCardInternal(UnitController unitToMod)
	{
		base.ApplyCardInternal(unitToMod);
		if (unitToMod == null)
		{
			return;
		}

		_addedMods.Add(ModifierCombatNoCounterAttacks.Create(unitToMod, ModifierCombatType.WhenAttacker, this));
	}

	protected override IEnumerator CoroutinePerformLoreCardOnSelection(List<UnitController> units)
	{
		if (units.Count != 1)
		{
			DebugBehaviour.Log("LoreCardRaid - More units than expected. Expected: 1 Received: " + units.Count);
			yield break;
		}

		UnitController unitToMod = units[0];
		if (unitToMod == null)
		{
			yield break;
		}

		yield return PersistentGameObject.Instance.StartCoroutine(CameraController.Instance.CoroutineAnimateFocusWorldPositionTo(unitToMod.transform.position, 0.85f));

		AudioController.Play(SoundHookID.LorePower_Daqan_Assault);
		EffectFactory.Create(EffectType.Assault, unitToMod.transform.position);

		AddVisualsToTarget(unitToMod);

		// The raid ends with the caster's turn.
		GameController.Instance.PlayerTurnEnd -= OnPlayerTurnEnd;
		GameController.Instance.PlayerTurnEnd += OnPlayerTurnEnd;

		EndUtility();

		yield return new WaitForSeconds(1.5f);
	}

	protected override void RemoveAllLoreCardEffects()
	{
		base.RemoveAllLoreCardEffects();
		if (GameController.Instance != null)
		{
			GameController.Instance.PlayerTurnEnd -= OnPlayerTurnEnd;
		}
	}

	#endregion
}

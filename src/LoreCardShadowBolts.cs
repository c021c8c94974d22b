/*
 * Gives one friendly ranged unit that can still attack a line of sight that units and blocking
 * terrain don't block, plus one extra attack die. The card can only be played in the attack phase,
 * and it only goes into decks whose army has a ranged unit. The selection coroutine requires
 * exactly one unit. It focuses the camera, plays a sound and an effect, and adds visuals. Then it
 * hooks the turn end to the inherited OnPlayerTurnEnd handler. ApplyCardInternal puts both
 * modifiers into the base's _addedMods list, and RemoveAllLoreCardEffects unhooks the turn-end
 * handler after the base removal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Offensive card: one friendly ranged unit that can still attack looses its bolts from the
/// shadows. Until the end of the turn, neither units nor blocking terrain block its line of sight,
/// and it rolls one extra die when attacking.
/// </summary>
public class LoreCardShadowBolts : LoreCardSelectUnitBase, ILoreAdhoc
{
	private const int kExtraDice = 1;

	public LoreCardShadowBolts()
	{
		_typeID = LoreCardID.Bandits_ShadowBolts;
		_playType = LoreCardPlayType.Offensive;
		_phaseIcon = "PhaseCombat";
		_fxTextKey = "Effect_ShadowBolts";
		Cost = 3;
	}

	#region ILoreAdhoc

	public float CalculateBestScore()
	{
		UnitController unitTarget;
		// The best-scoring unit from the base helper is kept in Target, so a later AI play uses
		// it.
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

	public override bool IncludeCardInDeckForUnits(IEnumerable<UnitController> playerUnits)
	{
		// Only an army with a ranged unit can use the card.
		foreach (UnitController unit in playerUnits)
		{
			// An empty list, or one with no ranged unit, falls through to false; the base check
			// runs only once a ranged unit is found.
			if (unit != null && unit.UnitData.IsRanged)
			{
				return base.IncludeCardInDeckForUnits(playerUnits);
			}
		}
		return false;
	}

	public override bool CanLoreCardBePlayed()
	{
		return base.CanLoreCardBePlayed() && GameController.Instance.CurrentPhase is PhaseAttack;
	}

	public override bool CanBePlayedOnUnit(UnitController target)
	{
		return base.CanBePlayedOnUnit(target) && target.UnitData.IsRanged && target.CanAttack();
	}

	protected override void ApplyCardInternal(UnitController unitToMod)
	{
		base.ApplyCardInternal(unitToMod);
		if (unitToMod == null)
		{
			return;
		}

		// Both flags are OR-ed into one mask, so a single modifier ignores both kinds of blocker.
		_addedMods.Add(ModifierIgnoreLineOfSight.Create(unitToMod, LineOfSightFlags.Units | LineOfSightFlags.BlockingTerrain, this));
		_addedMods.Add(ModifierCombatDieQuantity.Create(unitToMod, kExtraDice, ModifierCombatType.WhenAttacker, this));
	}

	protected override IEnumerator CoroutinePerformLoreCardOnSelection(List<UnitController> units)
	{
		if (units.Count != 1)
		{
			DebugBehaviour.Log("LoreCardShadowBolts - More units than expected. Expected: 1 Received: " + units.Count);
			yield break;
		}

		UnitController unitToMod = units[0];
		if (unitToMod == null)
		{
			yield break;
		}

		yield return PersistentGameObject.Instance.StartCoroutine(CameraController.Instance.CoroutineAnimateFocusWorldPositionTo(unitToMod.transform.position, 0.85f));

		AudioController.Play(SoundHookID.LorePower_Daqan_EnchantedArrows);
		EffectFactory.Create(EffectType.EnchantedArrow, unitToMod.transform.position);

		AddVisualsToTarget(unitToMod);

		// Removing before adding keeps a single subscription even if this coroutine runs again for
		// the same card instance.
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

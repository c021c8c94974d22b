using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Offensive card: one friendly unit that can still attack stakes its guard on the attack. It
/// rolls two extra dice when attacking, but cannot counter attack, until the caster's next turn
/// begins.
/// </summary>
public class LoreCardCunningGambit : LoreCardSelectUnitBase, ILoreAdhoc
{
	private const int kExtraDice = 2;

	private PlayerController _castingPlayer;

	public LoreCardCunningGambit()
	{
		_typeID = LoreCardID.Bandits_CunningGambit;
		_playType = LoreCardPlayType.Offensive;
		_phaseIcon = "PhaseCombat";
		_fxTextKey = "Effect_CunningGambit";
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

		// The stake: the extra dice on its attacks, the lost counter attacks when it defends.
		_addedMods.Add(ModifierCombatDieQuantity.Create(unitToMod, kExtraDice, ModifierCombatType.WhenAttacker, this));
		_addedMods.Add(ModifierCombatNoCounterAttacks.Create(unitToMod, ModifierCombatType.WhenDefender, this));
	}

	protected override IEnumerator CoroutinePerformLoreCardOnSelection(List<UnitController> units)
	{
		if (units.Count != 1)
		{
			DebugBehaviour.Log("LoreCardCunningGambit - More units than expected. Expected: 1 Received: " + units.Count);
			yield break;
		}

		UnitController unitToMod = units[0];
		if (unitToMod == null)
		{
			yield break;
		}

		_castingPlayer = GameController.Instance.CurrentPlayer;

		yield return PersistentGameObject.Instance.StartCoroutine(CameraController.Instance.CoroutineAnimateFocusWorldPositionTo(unitToMod.transform.position, 0.85f));

		CameraController.Instance.ShakeCamera(0.05f, 0.2f);
		AudioController.Play(SoundHookID.LorePower_Daqan_ValorAndVengeance);
		EffectFactory.Create(EffectType.ValorAndVengeance, unitToMod.transform.position);

		AddVisualsToTarget(unitToMod);

		// The gambit holds through the opponent's turn, so it ends when the caster's next turn
		// begins.
		GameController.Instance.PlayerTurnBegin -= OnPlayerTurnBegin;
		GameController.Instance.PlayerTurnBegin += OnPlayerTurnBegin;

		EndUtility();

		yield return new WaitForSeconds(1.5f);
	}

	protected override void RemoveAllLoreCardEffects()
	{
		base.RemoveAllLoreCardEffects();
		if (GameController.Instance != null)
		{
			GameController.Instance.PlayerTurnBegin -= OnPlayerTurnBegin;
		}
	}

	#endregion

	private void OnPlayerTurnBegin(PlayerController startingPlayer)
	{
		// Another player's turn start (a pass-and-play hand-off included) only hides the passive
		// visuals; the card's effects stay.
		if (_castingPlayer == null || _castingPlayer != startingPlayer)
		{
			HidePassiveEffectsForPassAndPlay();
			return;
		}

		RemoveAllLoreCardEffects();
	}
}

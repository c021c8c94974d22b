using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Defensive card: one friendly unit draws its attackers into a trap. Until the caster's next
/// turn begins, units attacking it roll two fewer dice. The card stays hidden from the opponent
/// until the first attack on that unit.
/// </summary>
public class LoreCardCleverRuse : LoreCardSelectUnitBase, ILoreAdhoc
{
	private const int kAttackerDiceDelta = -2;

	private PlayerController _castingPlayer;

	private UnitController _displayedForEnemyUnit;

	public LoreCardCleverRuse()
	{
		_typeID = LoreCardID.Bandits_CleverRuse;
		_playType = LoreCardPlayType.Defensive;
		_phaseIcon = "PhaseCombat";
		_fxTextKey = "Effect_CleverRuse";
		Cost = 2;
	}

	#region ILoreAdhoc

	public float CalculateBestScore()
	{
		UnitController unitTarget;
		float bestScore = GetBestScoreTargetPairAI(CalculateScore, out unitTarget);
		Target = unitTarget;
		return bestScore;
	}

	void ILoreAdhoc.Reset()
	{
		Reset();
	}

	#endregion

	#region LoreCardSelectUnitBase Overrides

	public override IEnumerator CoroutineDisplayEffect(CombatResults combat)
	{
		// Revealed once per attacking unit.
		if (combat != null && _displayedForEnemyUnit != combat.Attacker)
		{
			if (_castingPlayer == null)
			{
				// On a client that never ran the selection, the caster is the defender's owner.
				_castingPlayer = GameController.Instance.GetPlayerForID(combat.Defender.UnitData.PlayerID);
			}

			if (_castingPlayer.IsEnemyToLocalPlayer)
			{
				yield return PersistentGameObject.Instance.StartCoroutine(CoroutineRevealHiddenDefensiveCard(_castingPlayer));
				AddVisualsToTarget(combat.Defender, _castingPlayer);
			}

			AudioController.Play(SoundHookID.LorePower_Daqan_WallOfSteel);
			EffectFactory.Create(EffectType.LoreEffectBlue, combat.Defender.transform.position);
			yield return new WaitForSeconds(1f);

			_displayedForEnemyUnit = combat.Attacker;
		}

		// Hidden again after each display; only the reveal shows the card.
		SetAllModsVisibility(false);
	}

	protected override void ApplyCardInternal(UnitController unitToMod)
	{
		base.ApplyCardInternal(unitToMod);
		if (unitToMod == null)
		{
			return;
		}

		// Hidden so the defensive card stays secret until the combat that triggers it.
		ModifierBase mod = ModifierCombatDieQuantity.Create(unitToMod, ModifierTiming.PreRoll, kAttackerDiceDelta, ModifierCombatType.WhenDefender, this);
		mod.IsHidden = true;
		_addedMods.Add(mod);
	}

	protected override IEnumerator CoroutinePerformLoreCardOnSelection(List<UnitController> units)
	{
		if (units.Count != 1)
		{
			DebugBehaviour.Log("LoreCardCleverRuse - More units than expected. Expected: 1 Received: " + units.Count);
			yield break;
		}

		UnitController unitToMod = units[0];
		_castingPlayer = GameController.Instance.CurrentPlayer;

		// The ruse holds through the opponent's turn and ends when the caster's next turn begins.
		GameController.Instance.PlayerTurnBegin -= OnPlayerTurnBegin;
		GameController.Instance.PlayerTurnBegin += OnPlayerTurnBegin;

		// An enemy's defensive card stays secret: only the caster's side sees it played.
		if (!_castingPlayer.IsEnemyToLocalPlayer)
		{
			yield return PersistentGameObject.Instance.StartCoroutine(CameraController.Instance.CoroutineAnimateFocusWorldPositionTo(unitToMod.transform.position, 0.85f));
			AudioController.Play(SoundHookID.LorePower_Daqan_WallOfSteel);
			EffectFactory.Create(EffectType.LoreEffectBlue, unitToMod.transform.position);
			AddVisualsToTarget(unitToMod);
		}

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

		if (GameUIManager.Instance != null && _castingPlayer != null)
		{
			// The lore shield and the enemy's hidden lore never outlive the card.
			GameUIManager.Instance.HideLoreShieldForPlayer(_castingPlayer);
			if (_castingPlayer.IsEnemyToLocalPlayer)
			{
				GameUIManager.Instance.SetHiddenLoreAmountForPlayer(_castingPlayer, 0);
				GameUIManager.Instance.EnemyArea.SetLoreQty(_castingPlayer.Data.LoreCount);
			}
		}
		_displayedForEnemyUnit = null;
	}

	#endregion

	private void OnPlayerTurnBegin(PlayerController startingPlayer)
	{
		if (_castingPlayer == null || _castingPlayer != startingPlayer)
		{
			HidePassiveEffectsForPassAndPlay();
			return;
		}

		RemoveAllLoreCardEffects();
	}

	private float CalculateScore(UnitController unit)
	{
		if (unit == null)
		{
			return float.MinValue;
		}

		// Scores the unit's hex with the card's modifier on, then takes it off again so the trial
		// leaves no state behind.
		ApplyToTarget(unit);
		float score = AIBaseLogic.GetHexScoreForUnit(unit, unit.CurrentHex);
		RemoveFromTarget(unit);
		return score;
	}
}

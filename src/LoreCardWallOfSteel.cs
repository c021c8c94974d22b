/*
 * Defensive lore card. The chosen unit receives two hidden dummy modifiers at PreDamage and Miss
 * timings when it defends, and the actual effect is carried out in CoroutineDisplayEffect. At
 * PreDamage, randomly chosen dice are replaced with misses, the dice are re-sorted and the combat
 * UI is refreshed. At the other timing, an enemy caster's card is revealed and a blue effect plays
 * on the defender. The card's effects are removed when the caster's next turn begins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoreCardWallOfSteel : LoreCardSelectUnitBase, ILoreAdhoc, IModifierSource
{
	private PlayerController _castingPlayer;
	
	public LoreCardWallOfSteel() : base()
	{
		_typeID = LoreCardID.Daqan_WallOfSteel;
		_playType = LoreCardPlayType.Defensive;
		_phaseIcon = "PhaseCombat";
		_fxTextKey = "Effect_WallOfSteel";
		Cost = 2;
	}

	public float CalculateBestScore()
	{
		UnitController unit;
		float score =  GetBestScoreTargetPairAI(CalculateScore, out unit);
		Target = unit;
		return score;
	}	

	public override IEnumerator CoroutineDisplayEffect(CombatResults combat)
	{
		yield return null;
		if (combat.CurrentModifierTiming == ModifierTiming.PreDamage)
		{
			// The number of misses is half the attacker's maximum combat value, rounded down by
			// integer division. Example: a value of 5 gives 2 misses.
			int numMisses = combat.Attacker.GetMaxCombatValue(combat, true) / 2;
			List<CombatDie> remainingResults = new List<CombatDie>(combat.Dice);
			List<CombatDie> modifiedResults = new List<CombatDie>();
			int randIndex = Mathf.Min(numMisses, remainingResults.Count);
			// Stops early when the dice run out; for example, 2 misses against a single die
			// replace only that die.
			for (int i = 0; i < numMisses && remainingResults.Count > 0; i++)
			{
				randIndex = FENVIBEXRandom.Random(0, remainingResults.Count);
				// Each randomly removed die is replaced by a new miss die with a pip effect rather
				// than being changed in place.
				modifiedResults.Add(new CombatDieWithEffects(DieResult.Miss, EffectType.Invalid, EffectType.PipLoreBG));
				combat.Dice.Remove(remainingResults[randIndex]);
				remainingResults.RemoveAt(randIndex);
			}
			List<CombatDie> newResultsOrder = new List<CombatDie>(modifiedResults.Count + remainingResults.Count);
			newResultsOrder.AddRange(modifiedResults);
			newResultsOrder.AddRange(remainingResults);
			// The misses and the untouched dice are merged and put in CombatDie's sort order
			// before being written back to the combat.
			newResultsOrder.Sort();
			combat.Dice = newResultsOrder;
			GameUICombatResults combatUI = GameUIManager.Instance.CombatArea;
			combatUI.SetRolledDieModels(combat);
		}
		else
		{
			// With no recorded caster, no reveal happens, but the effect still plays on the
			// defender.
			if (_castingPlayer != null)
			{
				if (_castingPlayer.IsEnemyToLocalPlayer)
				{
					yield return PersistentGameObject.Instance.StartCoroutine(CoroutineRevealHiddenDefensiveCard(_castingPlayer));
					AddVisualsToTarget(combat.Defender, _castingPlayer);
				}
			}
			EffectFactory.Create(EffectType.LoreEffectBlue, combat.Defender.transform.position);
			yield return new WaitForSeconds(1f);
		}
		SetAllModsVisibility(false);
	}

	protected override IEnumerator CoroutinePerformLoreCardOnSelection(List<UnitController> units)
	{
		if (units.Count != 1)
		{
			DebugBehaviour.Log("LoreCardWallOfSteel - More units than expected. Expected: 1 Received: " + units.Count);
			yield break;
		}
		UnitController unitToMod = units[0];
		_castingPlayer = GameController.Instance.CurrentPlayer;
		GameController.Instance.PlayerTurnBegin += OnPlayerTurnBegin;
		// Camera, sound and visuals play only when the caster is the local player.
		if (_castingPlayer.IsLocalPlayer)
		{
			yield return PersistentGameObject.Instance.StartCoroutine(CameraController.Instance.CoroutineAnimateFocusWorldPositionTo(unitToMod.transform.position, 0.85f));
			AudioController.Play(SoundHookID.LorePower_Daqan_WallOfSteel);
			EffectFactory.Create(EffectType.WallOfSteel, unitToMod.transform.position);
			AddVisualsToTarget(unitToMod);
		}
		EndUtility();
		yield return new WaitForSeconds(2f);
		yield return null;
	}
	
	protected override void ApplyCardInternal(UnitController unitToMod)
	{
		base.ApplyCardInternal(unitToMod);
		if (unitToMod == null)
			return;
		ModifierBase mod = ModifierCombatDummy.Create(unitToMod, ModifierTiming.PreDamage, ModifierCombatType.WhenDefender, this);
		mod.IsHidden = true;
		_addedMods.Add(mod);
		mod = ModifierCombatDummy.Create(unitToMod, ModifierTiming.Miss, ModifierCombatType.WhenDefender, this);
		mod.IsHidden = true;
		_addedMods.Add(mod);
	}
	
	void OnPlayerTurnBegin(PlayerController newPlayer)
	{
		// On other players' turns only passive effects are hidden.
		if (_castingPlayer == null || _castingPlayer != newPlayer)
		{
			HidePassiveEffectsForPassAndPlay();
		}
		else
		{
			// On the caster's own turn, the card unsubscribes, removes its effects and hides the
			// lore shield; for an enemy caster it also resets the hidden lore display.
			GameController.Instance.PlayerTurnBegin -= OnPlayerTurnBegin;
			RemoveAllLoreCardEffects();
			GameUIManager.Instance.HideLoreShieldForPlayer(_castingPlayer);
			if (_castingPlayer.IsEnemyToLocalPlayer)
			{
				GameUIManager.Instance.SetHiddenLoreAmountForPlayer(_castingPlayer, 0);
				GameUIManager.Instance.EnemyArea.SetLoreQty(_castingPlayer.Data.LoreCount);
			}
		}
	}

	/// <summary>
	/// Applies the card for a moment, scores the unit's current hex, then removes it; a null unit
	/// gets float.MinValue.
	/// </summary>
	private float CalculateScore(UnitController unit)
	{
        if (unit == null)
            return float.MinValue;
        ApplyToTarget(unit);
        float score = AIBaseLogic.GetHexScoreForUnit(unit, unit.CurrentHex);
        RemoveFromTarget(unit);
        return score;
	}

	void ILoreAdhoc.Reset()
	{
		Reset();
	}
}

/*
 * Defensive lore card: the chosen unit receives two hidden modifiers. One is a die-quantity
 * modifier at PreRoll when the unit attacks, created with 2. The other is a retreat-quantity
 * modifier created with -100. The effects last until the casting player's next turn begins.
 * OnPlayerTurnBegin removes them on that turn and only hides passive effects on other players'
 * turns. During combat, CoroutineDisplayEffect highlights morale dice at Retreat timing. When the
 * caster is an enemy of the local player, it also reveals the hidden card, once per opposing unit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoreCardValorAndVengeance : LoreCardSelectUnitBase, ILoreAdhoc, IModifierSource
{
	private const string kFxLocKey = "Effect_ValorAndVengeance";

	private PlayerController _castingPlayer;

	/// <summary>
	/// Last opposing unit the effect was shown against, so the reveal is not repeated for that
	/// unit.
	/// </summary>
	private UnitController displayedForEnemyUnit;

	public LoreCardValorAndVengeance() : base()
	{
		_typeID = LoreCardID.Daqan_ValorAndVengeance;
		_playType = LoreCardPlayType.Defensive;
		_phaseIcon = "PhaseCombat";
		Cost = 2;
	}

	/// <summary>
	/// Lets GetBestScoreTargetPairAI pick a unit using CalculateScore and stores that unit in
	/// Target.
	/// </summary>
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
		List<CombatDie> affectedDice = new List<CombatDie>();
		// At Retreat timing the defender is passed as the card's unit and its morale dice get a
		// pip effect; at PreRoll the attacker is passed instead.
		if (combat.CurrentModifierTiming == ModifierTiming.Retreat)
		{
			affectedDice.AddRange(combat.GetDiceWithFace(DieResult.Morale));
			GameUIManager.Instance.CombatArea.AddContinuousPipEffectToDice(affectedDice,EffectType.PipLoreBG);
			yield return PersistentGameObject.Instance.StartCoroutine(CoroutineDisplayEffectOnTarget(combat.Defender, combat.Attacker));
		}
		else if (combat.CurrentModifierTiming == ModifierTiming.PreRoll)
		{
			yield return PersistentGameObject.Instance.StartCoroutine(CoroutineDisplayEffectOnTarget(combat.Attacker, combat.Defender));
		}
		// The modifiers are hidden again once the display is done.
		SetAllModsVisibility(false);
	}

    public override bool CanLoreCardBePlayed()
    {
        // In a tutorial phase the card is playable regardless of the base checks.
        if (GameController.Instance.CurrentPhase is PhaseTutorial)
            return true;
        return base.CanLoreCardBePlayed();
    }

	protected override void ApplyCardInternal(UnitController unitToMod)
	{
		base.ApplyCardInternal(unitToMod);
		if (unitToMod == null)
			return;
		ModifierBase mod = ModifierCombatDieQuantity.Create(unitToMod, ModifierTiming.PreRoll, 2, ModifierCombatType.WhenAttacker, this);
		mod.IsHidden = true;
		_addedMods.Add(mod);
		mod = ModifierCombatRetreatQty.Create(unitToMod, -100, this);
		mod.IsHidden = true;
		_addedMods.Add(mod);
	}
	
	/// <summary>
	/// Besides the base cleanup, this stops listening for turn starts and hides the caster's lore
	/// shield. For an enemy caster it also zeroes the hidden lore amount and shows the caster's
	/// real lore count.
	/// </summary>
	protected override void RemoveAllLoreCardEffects()
	{
		base.RemoveAllLoreCardEffects();
		if (GameController.Instance != null)
		{
			GameController.Instance.PlayerTurnBegin -= OnPlayerTurnBegin;
		}
		if (GameUIManager.Instance != null)
		{
			GameUIManager.Instance.HideLoreShieldForPlayer(_castingPlayer);
			if (_castingPlayer != null && _castingPlayer.IsEnemyToLocalPlayer)
			{
				GameUIManager.Instance.SetHiddenLoreAmountForPlayer(_castingPlayer, 0);
				GameUIManager.Instance.EnemyArea.SetLoreQty(_castingPlayer.Data.LoreCount);
			}
		}
	}

	protected override IEnumerator CoroutinePerformLoreCardOnSelection(List<UnitController> units)
	{
		if (units.Count != 1)
		{
			DebugBehaviour.Log("LoreCardValorAndVengeance - More units than expected. Expected: 1 Received: " + units.Count);
			yield break;
		}
		UnitController unitToMod = units[0];
		// The caster is recorded here so OnPlayerTurnBegin can recognise the caster's next turn.
		_castingPlayer = GameController.Instance.CurrentPlayer;
		GameController.Instance.PlayerTurnBegin += OnPlayerTurnBegin;
		// Camera, sound and visuals play only for a caster who is not an enemy of the local
		// player; an enemy's card is revealed later in CoroutineDisplayEffectOnTarget.
		if (!_castingPlayer.IsEnemyToLocalPlayer)
		{
			yield return PersistentGameObject.Instance.StartCoroutine(CameraController.Instance.CoroutineAnimateFocusWorldPositionTo(unitToMod.transform.position, 0.85f));
			AudioController.Play(SoundHookID.LorePower_Daqan_ValorAndVengeance);
			EffectFactory.Create(EffectType.ValorAndVengeance, unitToMod.transform.position);
			AddVisualsToTarget(unitToMod);
		}
		EndUtility();
		yield return new WaitForSeconds(2f);
		yield return null;
	}
	
	IEnumerator CoroutineDisplayEffectOnTarget(UnitController targetUnit, UnitController enemyUnit)
	{
		if (displayedForEnemyUnit != enemyUnit)
		{
			if (_castingPlayer == null)
			{
				// If no caster was recorded on this instance, the owner of the target unit is
				// used.
				_castingPlayer = GameController.Instance.GetPlayerForID(targetUnit.UnitData.PlayerID);
			}
			if (_castingPlayer.IsEnemyToLocalPlayer)
			{
				yield return PersistentGameObject.Instance.StartCoroutine(CoroutineRevealHiddenDefensiveCard(_castingPlayer));
				AddVisualsToTarget(targetUnit, _castingPlayer);
			}
			EffectFactory.Create(EffectType.LoreEffectBlue, targetUnit.transform.position);
			yield return new WaitForSeconds(1f);
			displayedForEnemyUnit = enemyUnit;
		}
	}
	
	void OnPlayerTurnBegin(PlayerController startingPlayer)
	{
		// On other players' turns only passive effects are hidden; the card is removed when its
		// caster's turn starts.
		if (_castingPlayer == null || _castingPlayer != startingPlayer)
		{
			HidePassiveEffectsForPassAndPlay();
		}
		else
		{
			RemoveAllLoreCardEffects();
		}
	}

	/// <summary>
	/// Applies the card to the unit for a moment, scores the unit's current hex, then removes it
	/// again. A null unit gets float.MinValue, so it never wins.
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

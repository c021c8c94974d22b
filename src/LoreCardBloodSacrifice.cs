/*
 * Implements a lore card that damages one of the current player's units and heals a different
 * damaged unit of the same player, during the move or attack phase. Local play is a two-step
 * selection. PlayCardLocalPlayer opens a selector for the unit to hurt. OnSelectedHurtUnit starts
 * the damage and opens a second selector for the unit to heal. OnSelectedHealUnit starts the heal
 * and reports both UIDs through CardComplete. For a remote play, CoroutinePlayNetCard reads the
 * UIDs in hurt-then-heal order and CoroutineEnemyLoreCardPlayed replays the damage and then the
 * heal. _targetHurt and _targetHeal carry the choices between these steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LoreCardBloodSacrifice : LoreCardBase, ILoreTarget<UnitController>, ILoreAdhoc, ILoreTargetSingleUnit
{
	private const string kSelectHurtInstructiosnKey = "UI_Dialog_BloodSacrificeA";
	
	private const string kSelectHealInstructionsKey = "UI_Dialog_BloodSacrificeB";
	
	private const string kEffectKey = "Effect_BloodSacrifice";

	private UnitController _targetHeal;
	
	private UnitController _targetHurt;
	
	/// <summary>
	/// Holds the active selector; after the hurt choice is confirmed it is replaced by the heal
	/// selector.
	/// </summary>
	private UtilitySelectUnit _utility;

	/// <summary>
	/// Set by CalculateBestScore to the unit chosen for healing.
	/// </summary>
	public UnitController Target { get; set; }

	public LoreCardBloodSacrifice() : base()
	{
		_typeID = LoreCardID.Uthuk_BloodSacrifice;
		_playType = LoreCardPlayType.Offensive;
		_phaseIcon = "PhaseCombat";
		Cost = 2;
	}

	/// <summary>
	/// Every unit is accepted here; the real limits come from GetPossibleUnitsToHurt and
	/// GetPossibleUnitsToHeal.
	/// </summary>
	public bool IsUnitValidTarget(UnitController target)
	{
		return true;
	}

	public void ApplyToTarget(UnitController target)
	{
	}

	public void RemoveFromTarget(UnitController target)
	{
	}
	
	/// <summary>
	/// Clears both chosen units and Target after removing the card's effects, so a later play
	/// starts with no leftover choice.
	/// </summary>
	public void Reset()
	{
		RemoveAllLoreCardEffects();
		Target = null;
		_targetHeal = null;
		_targetHurt = null;
	}

	/// <summary>
	/// AI scoring: living units with more than 1 HP may be hurt, and units below max HP may be
	/// healed. The unit to hurt is the one with the lowest EvaluateUnitToHurt value. The unit to
	/// heal is the highest-scoring damaged unit other than that one. The result is the heal unit's
	/// hex score minus the hurt unit's hex score. Example: hurt score 2 and heal score 5 give 3.
	/// Both units are stored for the play.
	/// </summary>
	public float CalculateBestScore()
	{
		List<UnitController> unitsToHurt = new List<UnitController>();
		List<UnitController> fullHealthUnits = new List<UnitController>();
		HashSet<UnitController> currentPlayerUnits = GameController.Instance.CurrentPlayer.GetAllUnits();
		if (currentPlayerUnits == null)
        {
            return -1f;
        }

        foreach (UnitController playerUnit in currentPlayerUnits)
		{
			if (!(playerUnit == null) && !playerUnit.UnitData.IsDead)
			{
				if (playerUnit.UnitData.CurrentHP > 1)
				{
					unitsToHurt.Add(playerUnit);
				}
				if (playerUnit.UnitData.CurrentHP == playerUnit.UnitData.MaxHP)
				{
					fullHealthUnits.Add(playerUnit);
				}
			}
		}
		// If every unit is at full health, there is nothing to heal.
		if (unitsToHurt.Count == 0 || fullHealthUnits.Count == currentPlayerUnits.Count)
		{
			return -1f;
		}
		// Ascending order puts the least valuable unit first, so it is the one sacrificed.
		IEnumerable<UnitController> unitsToEvaluate = from unit in unitsToHurt
			orderby EvaluateUnitToHurt(unit)
			select unit;
		IEnumerable<UnitController> unitsToHealEnum = from unit in currentPlayerUnits.Except(fullHealthUnits)
			orderby AIBaseLogic.GetHexScoreForUnit(unit) descending
			select unit;
		UnitController potentialUnitToHurt = unitsToEvaluate.FirstOrDefault();
		// Skips the chosen sacrifice so that one unit is never both hurt and healed.
		UnitController bestUnitToHeal = unitsToHealEnum.FirstOrDefault((UnitController unit) => unit != potentialUnitToHurt);
		if (potentialUnitToHurt == bestUnitToHeal || bestUnitToHeal == null || potentialUnitToHurt == null)
		{
			return -1f;
		}
		float hurtScore = AIBaseLogic.GetHexScoreForUnit(potentialUnitToHurt);
		float healScore = AIBaseLogic.GetHexScoreForUnit(bestUnitToHeal);
		_targetHurt = potentialUnitToHurt;
		_targetHeal = bestUnitToHeal;
		Target = _targetHeal;
		return healScore - hurtScore;
	}

	/// <summary>
	/// A Blood Harvester's hex score is multiplied by 1.2, pushing it later in the ascending hurt
	/// order. Example: 10 becomes 12.
	/// </summary>
	private static float EvaluateUnitToHurt(UnitController unit)
	{
		float hexScore = AIBaseLogic.GetHexScoreForUnit(unit);
		if (unit != null && unit.UnitData.UnitID == UnitData.UnitType.Uthuk_BloodHarvester)
		{
			return hexScore * 1.2f;
		}
		return hexScore;
	}

	public override bool CanLoreCardBePlayed()
	{
		if (!base.CanLoreCardBePlayed())
		{
			return false;
		}
		GameController instance = GameController.Instance;
		// Playable only in a move or attack phase.
		if (instance.CurrentPhase as PhaseMove == null && instance.CurrentPhase as PhaseAttack == null)
		{
			return false;
		}
		HashSet<UnitController> currentPlayerUnits = instance.CurrentPlayer.GetAllUnits();
		// At least two units are needed, because the hurt and heal targets must differ.
		if (currentPlayerUnits == null || currentPlayerUnits.Count <= 1)
		{
			return false;
		}
		HashSet<UnitController> possibleUnitsToHurt = GetPossibleUnitsToHurt();
		if (possibleUnitsToHurt == null || possibleUnitsToHurt.Count == 0)
		{
			return false;
		}
		HashSet<UnitController> possibleUnitsToHeal = GetPossibleUnitsToHeal();
		if (possibleUnitsToHeal == null || possibleUnitsToHeal.Count == 0)
		{
			return false;
		}
		return possibleUnitsToHeal.Count > 0;
	}

	/// <summary>
	/// Returns null for null input; otherwise it gives a lazy filter of the non-null units below
	/// max HP.
	/// </summary>
	private IEnumerable<UnitController> GetDamagedUnits(IEnumerable<UnitController> unitsToHurt)
	{
		if (unitsToHurt == null)
		{
			return null;
		}
		return unitsToHurt.Where(unit => unit != null && unit.UnitData.CurrentHP < unit.UnitData.MaxHP);
	}
	
	public override bool PlayCardLocalPlayer()
	{
		if (!base.PlayCardLocalPlayer())
		{
			return false;
		}
		HashSet<UnitController> possibleUnitsToHurt = GetPossibleUnitsToHurt();
		// Requires more than one unit that could be hurt.
		if (possibleUnitsToHurt == null || possibleUnitsToHurt.Count <= 1)
		{
			return false;
		}
		IEnumerable<UnitController> damagedUnits = GetDamagedUnits(possibleUnitsToHurt);
		if (damagedUnits == null)
		{
			return false;
		}
		// When exactly one unit is damaged, it is removed from the hurt choices, so the only unit
		// that could be healed cannot also be chosen as the sacrifice.
		if (damagedUnits.Count() == 1)
		{
			possibleUnitsToHurt.Remove(damagedUnits.ElementAt(0));
		}
		// The selector is added as a component on the GameController's object and allows one unit;
		// confirming it leads to OnSelectedHurtUnit.
		_utility = GameController.Instance.gameObject.AddComponent<UtilitySelectUnit>();
		_utility.Initialize(possibleUnitsToHurt, 1);
		_utility.SetInstructions(Localization.Get(kSelectHurtInstructiosnKey));
		_utility.Confirm += OnSelectedHurtUnit;
		UtilityBase.TryStartUtility(_utility);
		return true;
	}
	
	/// <summary>
	/// Expects exactly two UIDs, hurt first and heal second. Any other length is logged and leaves
	/// the previous targets in place. CoroutineEnemyLoreCardPlayed still runs and stops if either
	/// target is null.
	/// </summary>
	public override IEnumerator CoroutinePlayNetCard(uint[] targets)
	{
		if (targets != null)
		{
			if (targets.Length == 2)
			{
				_targetHurt = UnitManager.FindUnitWithID(targets[0]);
				_targetHeal = UnitManager.FindUnitWithID(targets[1]);
			}
			else
			{
				ConsoleNGUI.Log(string.Format("LoreCardBloodSacrifice.PlayNetCard() - Unexpected array length detected. Found: {0}, Expected: {1}", targets.Length, 2));
			}
		}
		yield return PersistentGameObject.Instance.StartCoroutine(CoroutineEnemyLoreCardPlayed());
	}
	
	void OnSelectedHurtUnit(List<UnitController> unitToHurt)
	{
		// The selector is unsubscribed and ended before the selection is checked, so it closes
		// even when the selection is invalid.
		_utility.Confirm -= OnSelectedHurtUnit;
		_utility.EndUtility();
		if (unitToHurt.Count != 1)
		{
			DebugBehaviour.Log("Invalid selection from utility expected 1 received: " + unitToHurt.Count);
			return;
		}
		_targetHurt = unitToHurt[0];
		// The damage coroutine is not awaited, so the heal selector opens while the damage
		// animation plays.
		PersistentGameObject.Instance.StartCoroutine(CoroutinePerformDamageOnTargetUnit(_targetHurt));
		HashSet<UnitController> possibleUnitsToHeal = GetPossibleUnitsToHeal();
		if (possibleUnitsToHeal == null)
		{
			return;
		}
		// If no other unit is damaged, the hurt unit itself is offered as the only heal choice.
		if (possibleUnitsToHeal.Count == 0)
		{
			DebugBehaviour.LogWarning("No units to heal!");
			possibleUnitsToHeal.Add(_targetHurt);
		}
		_utility = GameController.Instance.gameObject.AddComponent<UtilitySelectUnit>();
		_utility.Initialize(possibleUnitsToHeal, 1);
		_utility.SetInstructions(Localization.Get(kSelectHealInstructionsKey));
		_utility.Confirm += OnSelectedHealUnit;
		UtilityBase.TryStartUtility(_utility);
	}
	
	void OnSelectedHealUnit(List<UnitController> unitToHeal)
	{
		_utility.Confirm -= OnSelectedHealUnit;
		_utility.EndUtility();
		if (unitToHeal.Count != 1)
		{
			DebugBehaviour.Log("Invalid selection from utility expected 1 received: " + unitToHeal.Count);
			return;
		}
		_targetHeal = unitToHeal[0];
		PersistentGameObject.Instance.StartCoroutine(CoroutinePerformHealOnTargetUnit(_targetHeal));
		// UIDs are sent hurt first, then heal, which is the order CoroutinePlayNetCard reads them
		// in.
		CardComplete(_targetHurt.UID, _targetHeal.UID);
	}
	
	private IEnumerator CoroutinePerformDamageOnTargetUnit(UnitController unitToHurt)
	{
		// The camera focus is awaited. The damage coroutine is started without waiting, and the
		// fixed 1.5 second pause covers it.
		yield return PersistentGameObject.Instance.StartCoroutine(CameraController.Instance.CoroutineAnimateFocusWorldPositionTo(unitToHurt.transform.position, 0.85f));
		AudioController.Play(SoundHookID.LorePower_Uthuk_BloodSacrificeHit);
		EffectFactory.Create(EffectType.BloodSacrificeDamage, unitToHurt.transform.position);
		PersistentGameObject.Instance.StartCoroutine(unitToHurt.CoroutineApplyDamageOutOfCombat(-1));
		yield return new WaitForSeconds(1.5f);
	}
	
	private IEnumerator CoroutinePerformHealOnTargetUnit(UnitController unitToHeal)
	{
		yield return PersistentGameObject.Instance.StartCoroutine(CameraController.Instance.CoroutineAnimateFocusWorldPositionTo(unitToHeal.transform.position, 0.85f));
		AudioController.Play(SoundHookID.LorePower_Uthuk_BloodSacrificeHeal);
		EffectFactory.Create(EffectType.BloodSacrificeHeal, unitToHeal.transform.position);
		PersistentGameObject.Instance.StartCoroutine(unitToHeal.CoroutineHealUnit(1, true));
		yield return new WaitForSeconds(1.5f);
	}
	
	private HashSet<UnitController> GetPossibleUnitsToHurt()
	{
		HashSet<UnitController> units = new HashSet<UnitController>();
		// Fills a new set, so callers may remove entries without changing the player's own unit
		// set.
		FENVIBEXTools.AddRangeSafe(units, GameController.Instance.CurrentPlayer.GetAllUnits());
		return units;
	}
	
	private HashSet<UnitController> GetPossibleUnitsToHeal()
	{
		HashSet<UnitController> units = new HashSet<UnitController>();
		HashSet<UnitController> playerUnits = GameController.Instance.CurrentPlayer.GetAllUnits();
		if (playerUnits != null)
		{
			foreach (UnitController unit in playerUnits)
			{
				// Excludes units at max HP and the current _targetHurt, so _targetHurt must be set
				// before this is called for the heal step.
				if (unit != null && unit.UnitData.CurrentHP != unit.UnitData.MaxHP && unit != _targetHurt)
				{
					units.Add(unit);
				}
			}
		}
		return units;
	}
	
	public override IEnumerator CoroutineEnemyLoreCardPlayed()
	{
		// Unlike the local path, damage and heal are awaited one after the other here. Nothing
		// happens if the card was cancelled or either target is missing.
		yield return PersistentGameObject.Instance.StartCoroutine(base.CoroutineEnemyLoreCardPlayed());
		if (_wasCancelled)
		{
			yield break;
		}
		if (_targetHeal == null || _targetHurt == null)
		{
			yield break;
		}
		yield return PersistentGameObject.Instance.StartCoroutine(CoroutinePerformDamageOnTargetUnit(_targetHurt));
		yield return PersistentGameObject.Instance.StartCoroutine(CoroutinePerformHealOnTargetUnit(_targetHeal));
		CardComplete(_targetHurt.UID, _targetHeal.UID);
	}
}

/*
 * Defines an attack-phase lore card. It lets the current player mark Blood Harvester units that
 * can still attack an enemy and do not yet carry a pursue modifier, and ApplyCardInternal gives
 * each marked unit a level-1 pursue modifier. GetSelectableUnits filters the current player's
 * units through CanBePlayedOnUnit, which combines IsUnitValidTarget with HasEnemiesInRange. Once
 * the selection visuals have played, the card listens for the phase-ended event and removes its
 * effects when a phase ends. RemoveAllLoreCardEffects then unsubscribes that listener.
 * CalculateBestScore is the AI path, and it stores its chosen unit in Target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoreCardBloodHunt : LoreCardSelectUnitBase, ILoreAdhoc, IModifierSource
{
	/// <summary>
	/// Level handed to ModifierCombatPursue.Create in ApplyCardInternal.
	/// </summary>
	private const int kPursueLevel = 1;

	public LoreCardBloodHunt() : base()
	{
		_typeID = LoreCardID.Uthuk_BloodHunt;
		_playType = LoreCardPlayType.Offensive;
		_phaseIcon = "PhaseCombat";
		Cost = 2;
	}

	/// <summary>
	/// AI scoring: every hex that each selectable unit could attack from its current hex is scored,
	/// and the unit owning the single highest-scoring hex becomes Target. The running best starts
	/// at -1, so with no attackable hexes the method returns -1 and sets Target to null. Example:
	/// unit A's hexes score 0.4 and 0.9 and unit B's score 0.7, so the method returns 0.9 and
	/// Target is A.
	/// </summary>
	public float CalculateBestScore()
	{
		ICollection<HexController> attackableHexes = new List<HexController>();
		float selectionScore = -1f;
		UnitController bestUnit = null;
		float score = selectionScore;
		foreach (UnitController unit in GetSelectableUnits())
		{
			// One list is reused for all units, so it is cleared to stop hexes of the previous
			// unit being scored again.
			attackableHexes.Clear();
			PhaseAttack.AddAttackableHexes(unit, unit.CurrentHex, attackableHexes);
			foreach (HexController hex in attackableHexes)
			{
				score = AIBaseLogic.GetHexScoreForUnit(unit, hex);
				if (score > selectionScore)
				{
					selectionScore = score;
					bestUnit = unit;
				}
			}
		}
		Target = bestUnit;
		return selectionScore;
	}
	
	public override bool IsUnitValidTarget(UnitController target)
	{
		// Beyond the base checks, only Blood Harvesters qualify, and a unit that already has a
		// pursue modifier is excluded so the card is not stacked on it.
		return  base.IsUnitValidTarget(target)
            && target.UnitData.UnitID == UnitData.UnitType.Uthuk_BloodHarvester 
            && !ModifierTargetExtensions.HasModifier<ModifierCombatPursue>(target, false);
	}
	
	public override bool DestroyModifierAfterDisplay(ModifierBase mod)
	{
		return true;
	}
	
	public override bool CanBePlayedOnUnit(UnitController target)
	{
		// The unit must also be able to attack and have at least one attackable hex.
		return base.CanBePlayedOnUnit(target) && target.CanAttack() && HasEnemiesInRange(target);
	}
	
	public override bool IncludeCardInDeckForUnits(IEnumerable<UnitController> playerUnits)
	{
		// The card is only put in the deck if at least one non-null Blood Harvester is among the
		// player's units; otherwise the base check is never reached.
		foreach (UnitController unit in playerUnits)
		{
			if (unit != null && unit.UnitData.UnitID == UnitData.UnitType.Uthuk_BloodHarvester)
			{
				return base.IncludeCardInDeckForUnits(playerUnits);
			}
		}
		return false;
	}
	
	public override bool CanLoreCardBePlayed()
	{
		// Playable only while the current phase is a PhaseAttack.
		return base.CanLoreCardBePlayed() && GameController.Instance.CurrentPhase is PhaseAttack;
	}
	
	protected override void ApplyCardInternal(UnitController unitToMod)
	{
		base.ApplyCardInternal(unitToMod);
		// The base call still runs for a null unit; only the pursue modifier is skipped.
		if (unitToMod == null)
			return;
		_addedMods.Add(ModifierCombatPursue.Create(unitToMod, kPursueLevel, this));
	}
	
	protected override HashSet<UnitController> GetSelectableUnits()
	{
		return LoreCardSelectUnitBase.GetValidSelectableUnits(GameController.Instance.CurrentPlayer.GetAllUnits(), delegate(UnitController unit)
		{
			return CanBePlayedOnUnit(unit);
		});
	}
	
	protected override IEnumerator CoroutinePerformLoreCardOnSelection(List<UnitController> units)
	{
		foreach (UnitController toModify in units)
		{
			yield return PersistentGameObject.Instance.StartCoroutine(CameraController.Instance.CoroutineAnimateFocusWorldPositionTo(toModify.transform.position, 0.85f));
			AudioController.Play(SoundHookID.LorePower_Uthuk_BloodHunt);
			EffectFactory.Create(EffectType.BloodHunt, toModify.transform.position);
			AddVisualsToTarget(toModify);
		}
		// Removing before adding keeps exactly one subscription even if the card resolves again
		// before a phase ends.
		GameController.Instance.PhaseEnded -= OnAttackPhaseEnd;
		GameController.Instance.PhaseEnded += OnAttackPhaseEnd;
		EndUtility();
		yield return new WaitForSeconds(1.5f);
	}
	
	void OnAttackPhaseEnd(PhaseBase endingPhase)
	{
		RemoveAllLoreCardEffects();
	}
	
	protected override void RemoveAllLoreCardEffects()
	{
		base.RemoveAllLoreCardEffects();
		if (GameController.Instance != null)
		{
			// GameController may already be gone during teardown, hence the null check.
			GameController.Instance.PhaseEnded -= OnAttackPhaseEnd;
		}
	}
	
	private static bool HasEnemiesInRange(UnitController unit)
	{
		HashSet<HexController> hexes = PhaseAttack.FindAttackableHexes(unit);
		// A null set and an empty set both mean that no enemy can be attacked.
		return (hexes != null) && (hexes.Count > 0);
	}

	void ILoreAdhoc.Reset()
	{
		Reset();
	}
}

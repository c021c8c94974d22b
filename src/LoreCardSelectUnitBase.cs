/*
 * Base for lore cards that act on a single unit. The local player picks the unit through a
 * UtilitySelectUnit component, while a card arriving over the network takes its target from a unit
 * UID. Selectable units are the current player's units that pass CanBePlayedOnUnit. On
 * confirmation the chosen unit becomes Target, the card is applied, and
 * CoroutinePerformLoreCardOnSelection runs. EndUtility reports the target's UID through
 * CardComplete and closes the selector.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class LoreCardSelectUnitBase : LoreCardBase, ILoreTarget<UnitController>, ILoreTargetSingleUnit, IModifierSource
{
	protected UtilitySelectUnit _myUtility;

	protected string _instructionsKey = "UI_SelectUnit";

	protected string _fxTextKey = string.Empty;

	string IModifierSource.IconSpriteName => IconSpriteName;

	string IModifierSource.ModifierTitle => ModifierTitle;

	string IModifierSource.ModifierDescription => ModifierDescription;

	public UnitController Target { get; set; }

	public void ApplyToTarget(UnitController target)
	{
		ApplyCardInternal(target);
	}

	/// <summary>
	/// The target argument is not used; all lore card effects are removed and Target is cleared,
	/// the same as Reset.
	/// </summary>
	public void RemoveFromTarget(UnitController target)
	{
		RemoveAllLoreCardEffects();
		Target = null;
	}

	/// <summary>
	/// Units carrying ModifierTutorialBlockLorePower are rejected only during the tutorial phase;
	/// otherwise a unit qualifies when it exists and is not dead.
	/// </summary>
	public virtual bool IsUnitValidTarget(UnitController target)
	{
		if (GameController.Instance.CurrentPhase is PhaseTutorial && target.HasModifier<ModifierTutorialBlockLorePower>(false))
		{
			return false;
		}
		return target != null && !target.UnitData.IsDead;
	}

	public void Reset()
	{
		RemoveAllLoreCardEffects();
		Target = null;
	}

	public override bool CanLoreCardBePlayed()
	{
		return base.CanLoreCardBePlayed() && GetSelectableUnits().Count > 0;
	}

	public override bool CanBePlayedOnUnit(UnitController target)
	{
		return IsUnitValidTarget(target);
	}

	protected virtual void ApplyCardInternal(UnitController unitToMod)
	{
		if (!(unitToMod == null))
		{
			Target = unitToMod;
		}
	}

	protected virtual string GetInstructions()
	{
		return Localization.Get(_instructionsKey);
	}

	protected virtual string GetDetails()
	{
		return LocalizationDescription;
	}

	protected int GetNumberOfSelections()
	{
		return 1;
	}

	protected virtual HashSet<UnitController> GetSelectableUnits()
	{
		return GetValidSelectableUnits(this, GameController.Instance.CurrentPlayer.GetAllUnits());
	}

	protected static HashSet<UnitController> GetValidSelectableUnits(LoreCardBase loreCard, IEnumerable<UnitController> unitsToSearch)
	{
		if (loreCard == null || unitsToSearch == null)
		{
			return new HashSet<UnitController>();
		}
		return GetValidSelectableUnits(unitsToSearch, loreCard.CanBePlayedOnUnit);
	}

	/// <summary>
	/// Returns an empty set rather than null when either argument is null, so callers can read
	/// Count directly; duplicate units in the input collapse into one entry.
	/// </summary>
	protected static HashSet<UnitController> GetValidSelectableUnits(IEnumerable<UnitController> unitsToSearch, Func<UnitController, bool> funcToEval)
	{
		HashSet<UnitController> hashSet = new HashSet<UnitController>();
		if (unitsToSearch == null || funcToEval == null)
		{
			return hashSet;
		}
		foreach (UnitController item in unitsToSearch)
		{
			if (funcToEval(item))
			{
				hashSet.Add(item);
			}
		}
		return hashSet;
	}

	public override bool PlayCardLocalPlayer()
	{
		if (!base.PlayCardLocalPlayer())
		{
			return false;
		}
		// The selector lives as a component on the GameController's game object and is given the
		// selectable units and one selection slot before its events are hooked and it starts.
		_myUtility = GameController.Instance.gameObject.AddComponent<UtilitySelectUnit>();
		if (_myUtility == null)
		{
			return false;
		}
		_myUtility.Initialize(GetSelectableUnits(), GetNumberOfSelections());
		_myUtility.SetInstructions(GetInstructions());
		RegisterUtility(_myUtility);
		UtilityBase.TryStartUtility(_myUtility);
		return true;
	}

	public override IEnumerator CoroutinePlayNetCard(uint[] targets)
	{
		// Only an array of exactly one UID sets Target; any other length keeps the previous
		// Target.
		if (targets != null && targets.Length == 1)
		{
			Target = UnitManager.FindUnitWithID(targets[0]);
		}
		yield return PersistentGameObject.Instance.StartCoroutine(CoroutineEnemyLoreCardPlayed());
	}

	protected virtual void UnitPending(UnitController newSelection)
	{
	}

	protected virtual void ConfirmSelection(List<UnitController> selectedUnits)
	{
		// Events are unhooked first, so a later confirm from the same selector cannot apply the
		// card twice; an empty selection logs and stops without setting Target.
		UnregisterUtility(_myUtility);
		if (selectedUnits == null || selectedUnits.Count <= 0)
		{
			ConsoleNGUI.Log("LoreCardSelectUnitBase.ConfirmSelection - Selection does not contain 1 unit");
			return;
		}
		Target = selectedUnits[0];
		ApplyToTarget(Target);
		PersistentGameObject.Instance.StartCoroutine(CoroutinePerformLoreCardOnSelection(selectedUnits));
	}

	/// <summary>
	/// Needs Target set beforehand: with a null Target only a log is written and CardComplete is
	/// skipped, though the selector is still ended.
	/// </summary>
	protected void EndUtility()
	{
		if (Target != null)
		{
			CardComplete(new uint[] { Target.UID });
		}
		else
		{
			ConsoleNGUI.Log("LoreCardSelectUnitBase.EndUtility() - Target was NULL");
		}
		if (_myUtility != null)
		{
			_myUtility.EndUtility();
		}
	}

	protected virtual void RegisterUtility(UtilitySelectUnit util)
	{
		// Removing the handlers before adding them keeps each one subscribed once, even if the
		// same selector is registered again.
		UnregisterUtility(util);
		util.Confirm += ConfirmSelection;
		util.ItemPending += UnitPending;
	}

	protected virtual void UnregisterUtility(UtilitySelectUnit util)
	{
		util.Confirm -= ConfirmSelection;
		util.ItemPending -= UnitPending;
	}

	protected virtual IEnumerator CoroutinePerformLoreCardOnSelection(List<UnitController> units)
	{
		yield return null;
	}

	protected void OnPlayerTurnEnd(PlayerController endingPlayer)
	{
		GameController.Instance.PlayerTurnEnd -= OnPlayerTurnEnd;
		RemoveAllLoreCardEffects();
	}

	public override string ToString()
	{
		string text = base.ToString();
		if (Target != null)
		{
			text = text + ": Target = " + Target;
		}
		return text;
	}

	public override IEnumerator CoroutineEnemyLoreCardPlayed()
	{
		ApplyToTarget(Target);
		yield return null;
		yield return PersistentGameObject.Instance.StartCoroutine(base.CoroutineEnemyLoreCardPlayed());
		// If the base coroutine marks the card cancelled, the effects applied at the start are
		// removed and the camera move and card action are skipped.
		if (_wasCancelled)
		{
			RemoveAllLoreCardEffects();
			yield return null;
			yield break;
		}
		yield return PersistentGameObject.Instance.StartCoroutine(CoroutinePositionCameraForLoreCard());
		yield return PersistentGameObject.Instance.StartCoroutine(CoroutinePerformLoreCardOnSelection(new List<UnitController> { Target }));
	}

	public override IEnumerator CoroutineEnemyTutorialLoreCardPlayed()
	{
		ApplyToTarget(Target);
		yield return PersistentGameObject.Instance.StartCoroutine(base.CoroutineEnemyTutorialLoreCardPlayed());
		yield return PersistentGameObject.Instance.StartCoroutine(CoroutinePositionCameraForLoreCard());
		yield return PersistentGameObject.Instance.StartCoroutine(CoroutinePerformLoreCardOnSelection(new List<UnitController> { Target }));
	}

	protected virtual IEnumerator CoroutinePositionCameraForLoreCard()
	{
		// The camera is not moved for defensive plays or when no target is set.
		if (Target != null && _playType != LoreCardPlayType.Defensive)
		{
			yield return PersistentGameObject.Instance.StartCoroutine(CameraController.Instance.CoroutineAnimateFocusWorldPositionTo(Target.transform.position));
		}
		yield return null;
	}

	protected float GetBestScoreTargetPairAI(Func<UnitController, float> funcScoring, out UnitController target)
	{
		target = null;
		if (funcScoring == null)
		{
			return float.MinValue;
		}
		HashSet<UnitController> selectableUnits = GetSelectableUnits();
		if (selectableUnits == null || selectableUnits.Count == 0)
		{
			return float.MinValue;
		}
		// The best score starts at 0, so only positive scores pick a target; if every unit scores
		// 0 or less, target stays null and 0 is returned. float.MinValue means no scoring function
		// or no selectable units. Scores 2 and 5 return 5 with the second unit.
		float result = 0f;
		float num = 0f;
		foreach (UnitController item in selectableUnits)
		{
			num = funcScoring(item);
			if (num > result)
			{
				result = num;
				target = item;
			}
		}
		return result;
	}
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The selection corner of the battle screen: the selected unit's name, health and combat dice,
/// the defender's dice shown over the defender while an attack is lined up, and the queue of units
/// still to act. Tapping the selected unit opens its info dialog.
/// </summary>
public class GameUISelectionArea : MonoBehaviour
{
	#region Data

	public GameUIUnitQueue ActiveUnitQueue;

	public GameObject ParentSelection;
	public UILabel LblUnitName;
	public GameUIHealthPips HealthPips;
	public UILabel LblAttackerValue;

	public GameObject ParentDefenderValue;
	public UILabel LblDefenderValue;

	public GameUIUnitInfoSelection DialogUnitInfo;
	public TweenPosition TweenVisible;

	private UnitController _selectedUnit;

	#endregion

	#region Public Methods

	public void LoadUnitQueue(List<UnitController> units)
	{
		ActiveUnitQueue.LoadUnits(units);
	}

	/// <summary>
	/// Shows the unit, or hides the selection for null. Any defender value is cleared, and an open
	/// info dialog follows the new selection.
	/// </summary>
	public void LoadUnitSelection(UnitController unit)
	{
		_selectedUnit = unit;
		ParentDefenderValue.SetActive(false);

		if (unit == null)
		{
			ParentSelection.SetActive(false);
			DialogUnitInfo.ShowUnit(null);
			return;
		}

		ParentSelection.SetActive(true);
		LblUnitName.text = unit.UnitData.NameLocalized;
		HealthPips.SetHealth(unit.UnitData.CurrentHP, unit.UnitData.MaxHP);
		LoadCombatValue(LblAttackerValue, unit.UnitData.CombatValue, unit.GetMaxCombatValue(null));

		if (DialogUnitInfo.Visible)
		{
			DialogUnitInfo.ShowUnit(unit);
		}
	}

	public void SetAttackerValue(int baseCombatValue, int attackValue)
	{
		LoadCombatValue(LblAttackerValue, baseCombatValue, attackValue);
	}

	/// <summary>
	/// Places the defender's dice over the defender's position on screen.
	/// </summary>
	public void SetDefenderCombatValue(Vector3 defenderWorldPosition, int baseCombatValue, int defendValue)
	{
		Vector3 screenPosition = CameraController.Instance.MainCamera.WorldToScreenPoint(defenderWorldPosition);
		ParentDefenderValue.transform.localPosition = GameUIManager.Instance.ScreenSpaceIntoUISpace(screenPosition);
		ParentDefenderValue.SetActive(true);
		LoadCombatValue(LblDefenderValue, baseCombatValue, defendValue);
	}

	public void SetVisible(bool isVisible)
	{
		if (isVisible)
		{
			gameObject.SetActive(true);
			TweenVisible.PlayForward();
		}
		else
		{
			TweenVisible.PlayReverse();
		}
	}

	#endregion

	#region Event Handlers

	/// <summary>
	/// Called by NGUI when the selected unit's panel is tapped; opens or closes its info dialog.
	/// </summary>
	public void OnSelectionTapped()
	{
		if (_selectedUnit == null)
		{
			return;
		}

		if (DialogUnitInfo.Visible)
		{
			DialogUnitInfo.Hide();
		}
		else
		{
			DialogUnitInfo.ShowUnit(_selectedUnit);
		}
	}

	#endregion

	#region Private Methods

	/// <summary>
	/// Dice above the unit's base value show green, below it red.
	/// </summary>
	private static void LoadCombatValue(UILabel label, int baseValue, int value)
	{
		label.text = value.ToString();
		if (value > baseValue)
		{
			label.color = Color.green;
		}
		else if (value < baseValue)
		{
			label.color = Color.red;
		}
		else
		{
			label.color = Color.white;
		}
	}

	#endregion
}

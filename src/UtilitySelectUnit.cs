using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lets the player pick units from a given set. A first tap on a selectable unit makes it pending
/// (ItemPending), a second tap on the same unit takes it; once the wanted number is taken, Confirm
/// hands over the list. Taps on units outside the set are refused.
/// </summary>
public class UtilitySelectUnit : UtilityBase
{
	#region Data

	public event Action<List<UnitController>> Confirm = delegate { };

	/// <summary>
	/// Raised with the newly pending unit, or with null when the pending unit is dropped.
	/// </summary>
	public event Action<UnitController> ItemPending = delegate { };

	private HashSet<UnitController> _selectableUnits = new HashSet<UnitController>();
	private List<UnitController> _selectedUnits = new List<UnitController>();
	private UnitController _pendingUnit;
	private int _numSelections;

	#endregion

	#region Public Methods

	public void Initialize(IEnumerable<UnitController> selectableUnits, int numSelections)
	{
		_selectableUnits = new HashSet<UnitController>(selectableUnits);
		_selectedUnits.Clear();
		_pendingUnit = null;
		_numSelections = numSelections;
	}

	#endregion

	#region UtilityBase Overrides

	protected override void StartUtility()
	{
		base.StartUtility();
		ShowSelectableUnits();
	}

	protected override void OnSelectedUnit(UnitController unit)
	{
		if (unit == null || !_selectableUnits.Contains(unit) || _selectedUnits.Contains(unit))
		{
			DebugBehaviour.Log("UtilitySelectUnit - Not a selectable unit: " + unit);
			return;
		}

		if (unit != _pendingUnit)
		{
			_pendingUnit = unit;
			ShowSelectableUnits();
			ItemPending(unit);
			return;
		}

		_pendingUnit = null;
		_selectedUnits.Add(unit);

		// Fewer selectable units than asked for ends the choice once all of them are taken.
		if (_selectedUnits.Count >= Mathf.Min(_numSelections, _selectableUnits.Count))
		{
			StopListening();
			Confirm(new List<UnitController>(_selectedUnits));
		}
		else
		{
			ShowSelectableUnits();
			ItemPending(null);
		}
	}

	/// <summary>
	/// A tap on the hex under a unit counts as a tap on the unit, as in the phases.
	/// </summary>
	protected override void OnSelectedHex(HexController hex)
	{
		if (hex != null && hex.Data.CurrentUnit != null)
		{
			OnSelectedUnit(hex.Data.CurrentUnit);
		}
		else
		{
			OnSelectedNothing();
		}
	}

	protected override void OnSelectedNothing()
	{
		if (_pendingUnit == null)
		{
			return;
		}

		_pendingUnit = null;
		ShowSelectableUnits();
		ItemPending(null);
	}

	#endregion

	#region Private Methods

	private void ShowSelectableUnits()
	{
		HexBoard.ClearHighlights();
		foreach (UnitController unit in _selectableUnits)
		{
			if (unit == null)
			{
				continue;
			}

			HexBoard.SetHighlight(unit.CurrentHex, _selectedUnits.Contains(unit) ? HexBoard.HexHighlightType.Activated : HexBoard.HexHighlightType.Selectable);
		}

		if (_pendingUnit != null)
		{
			HexBoard.SelectHex(_pendingUnit.CurrentHex);
		}
		else
		{
			HexBoard.UnselectHex();
		}
	}

	#endregion
}

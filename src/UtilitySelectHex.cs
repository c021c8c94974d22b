using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lets the player pick hexes from a given set, one tap each. Every hex taken is reported through
/// ItemSelected at once; once the wanted number is taken (or the set runs out), Confirm hands over
/// the list. Taps on other hexes, or on a hex already taken, are refused.
/// </summary>
public class UtilitySelectHex : UtilityBase
{
	#region Data

	public event Action<List<HexController>> Confirm = delegate { };
	public event Action<HexController> ItemSelected = delegate { };

	private HashSet<HexController> _selectableHexes = new HashSet<HexController>();
	private List<HexController> _selectedHexes = new List<HexController>();
	private int _numSelections;

	#endregion

	#region Public Methods

	public void Initialize(IEnumerable<HexController> selectableHexes, int numSelections)
	{
		_selectableHexes = new HashSet<HexController>(selectableHexes);
		_selectedHexes.Clear();
		_numSelections = numSelections;
	}

	#endregion

	#region UtilityBase Overrides

	protected override void StartUtility()
	{
		base.StartUtility();
		ShowSelectableHexes();
	}

	protected override void OnSelectedHex(HexController hex)
	{
		if (hex == null || !_selectableHexes.Contains(hex) || _selectedHexes.Contains(hex))
		{
			DebugBehaviour.Log("UtilitySelectHex - Not a selectable hex: " + hex);
			return;
		}

		_selectedHexes.Add(hex);
		ShowSelectableHexes();
		ItemSelected(hex);

		if (_selectedHexes.Count >= Mathf.Min(_numSelections, _selectableHexes.Count))
		{
			StopListening();
			Confirm(new List<HexController>(_selectedHexes));
		}
	}

	#endregion

	#region Private Methods

	private void ShowSelectableHexes()
	{
		HexBoard.ClearHighlights();
		foreach (HexController hex in _selectableHexes)
		{
			HexBoard.SetHighlight(hex, _selectedHexes.Contains(hex) ? HexBoard.HexHighlightType.Activated : HexBoard.HexHighlightType.Selectable);
		}
	}

	#endregion
}

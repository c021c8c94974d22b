using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The deploying player's army during deployment: one tab per army unit (greyed when it cannot be
/// deployed now), the muster points left, the unit info dialog and the warning dialog. A tab click
/// raises ArmyUnitSelected, the done button FinishDeployment.
/// </summary>
public class GameUIDeploymentArea : MonoBehaviour
{
	#region Data

	public UIGrid LayoutUnits;
	public GameObject PrefabDeployUnit;
	public UILabel LblMusterPoints;
	public TweenPosition TweenVisible;

	public GameUIUnitInfoDeployment DialogUnitInfo;
	public GameUIDialogError dialogDeployWarning;

	public event Action<PlayerArmyUnit> ArmyUnitSelected = delegate { };
	public event Action FinishDeployment = delegate { };

	private List<GameUIDeployUnit> _unitViews = new List<GameUIDeployUnit>();
	private PlayerArmyUnit _selectedUnit;

	#endregion

	#region Public Methods

	/// <summary>
	/// A unit can be deployed when one is left, it costs no more than the points left and it is not
	/// a second hero. Shows the area.
	/// </summary>
	public void LoadPlayerDeployments(List<PlayerArmyUnit> army, int remainingPoints, int maxPoints, bool deployedHeroUnit)
	{
		gameObject.SetActive(true);

		// Views are reused; only the difference is added or destroyed.
		while (_unitViews.Count < army.Count)
		{
			GameUIDeployUnit view = NGUITools.AddChild(LayoutUnits.gameObject, PrefabDeployUnit).GetComponent<GameUIDeployUnit>();
			view.Clicked += OnUnitClicked;
			_unitViews.Add(view);
		}

		while (_unitViews.Count > army.Count)
		{
			GameUIDeployUnit view = _unitViews[_unitViews.Count - 1];
			view.Clicked -= OnUnitClicked;
			// Destroyed at once so the grid repositions without it this frame.
			DestroyImmediate(view.gameObject);
			_unitViews.RemoveAt(_unitViews.Count - 1);
		}

		for (int i = 0; i < army.Count; i++)
		{
			PlayerArmyUnit unit = army[i];
			bool isDeployable = unit.Qty > 0 && unit.Cost <= remainingPoints && !(deployedHeroUnit && UnitData.IsHeroUnit(unit.Type));
			_unitViews[i].LoadUnit(unit, isDeployable);
			_unitViews[i].SetSelected(unit == _selectedUnit);
		}

		LayoutUnits.Reposition();
		LblMusterPoints.text = string.Format("{0}/{1}", remainingPoints, maxPoints);
		TweenVisible.PlayForward();
	}

	public void SetSelected(PlayerArmyUnit unit)
	{
		_selectedUnit = unit;
		for (int i = 0; i < _unitViews.Count; i++)
		{
			_unitViews[i].SetSelected(_unitViews[i].Model == unit);
		}
	}

	/// <summary>
	/// Like UICampaignStandingArmy's, but the dialog is moved in the Y axis, beside the unit's tab.
	/// </summary>
	public void ShowUnitInfoDialogForUnit(UnitController unit)
	{
		Vector3 dialogPosition = DialogUnitInfo.transform.localPosition;
		foreach (GameUIDeployUnit view in _unitViews)
		{
			if (view.Model.Type == unit.UnitData.UnitID)
			{
				dialogPosition.y = DialogUnitInfo.transform.parent.InverseTransformPoint(view.transform.position).y;
			}
		}

		DialogUnitInfo.transform.localPosition = dialogPosition;
		DialogUnitInfo.ShowUnit(unit);
	}

	public void Hide()
	{
		if (DialogUnitInfo.Visible)
		{
			DialogUnitInfo.Hide();
		}

		_selectedUnit = null;
		TweenVisible.PlayReverse();
	}

	/// <summary>
	/// Hides the area and turns it off once the slide out ends.
	/// </summary>
	public IEnumerator CoroutineHideView()
	{
		Hide();
		yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(TweenVisible));
		gameObject.SetActive(false);
	}

	#endregion

	#region Event Handlers

	/// <summary>
	/// Called by the done button.
	/// </summary>
	public void OnFinishTapped()
	{
		AudioController.Play(SoundHookID.UI_Button);
		FinishDeployment();
	}

	private void OnUnitClicked(GameUIDeployUnit view)
	{
		AudioController.Play(SoundHookID.UI_Button);
		ArmyUnitSelected(view.Model);
	}

	#endregion
}

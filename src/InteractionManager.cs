using System;
using UnityEngine;

/// <summary>
/// Battle scene singleton that turns taps on the battlefield into selections for the phases. A tap
/// reaches it through an Interactable (NGUI's camera sends the tapped object OnClick): a unit
/// raises SelectedUnit, a hex SelectedHex, anything else SelectedNothing. Taps are dropped while
/// input is disabled or while a dialog the tapped object is not part of is open.
/// </summary>
public class InteractionManager : MonoBehaviour
{
	#region Events

	public event Action<HexController> SelectedHex = delegate { };
	public event Action<UnitController> SelectedUnit = delegate { };
	public event Action SelectedNothing = delegate { };

	// Raised with the new value whenever input is switched on or off
	public event Action<bool> InputAllowedChanged = delegate { };

	#endregion

	#region Fields

	private static InteractionManager _instance;
	public static InteractionManager Instance
	{
		get { return _instance; }
	}

	private bool _inputEnabled = true;

	#endregion

	#region MonoBehaviour

	void Awake()
	{
		// Only the first manager survives; a later duplicate removes only this component.
		if (_instance != null && _instance != this)
		{
			Destroy(this);
			return;
		}
		_instance = this;
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
		SelectedHex = null;
		SelectedUnit = null;
		SelectedNothing = null;
		InputAllowedChanged = null;
	}

	#endregion

	#region Input

	public bool GetInputEnabled()
	{
		return _inputEnabled;
	}

	public void SetInputEnabled(bool isEnabled)
	{
		if (_inputEnabled == isEnabled)
		{
			return;
		}
		_inputEnabled = isEnabled;
		InputAllowedChanged(isEnabled);
	}

	/// <summary>
	/// An object can be used when it is active and, while a dialog is open, belongs to that dialog.
	/// </summary>
	public static bool CanInteractWith(GameObject target)
	{
		if (target == null || !target.activeInHierarchy)
		{
			return false;
		}

		MonoBehaviour activeDialog = GameUIManager.Instance != null ? GameUIManager.Instance.ActiveDialog as MonoBehaviour : null;
		if (activeDialog == null)
		{
			return true;
		}

		for (Transform parent = target.transform; parent != null; parent = parent.parent)
		{
			if (parent == activeDialog.transform)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Raises the selection for a tapped object: its unit, else its hex, else nothing.
	/// </summary>
	public void Select(GameObject tapped)
	{
		if (!_inputEnabled || !CanInteractWith(tapped))
		{
			return;
		}

		UnitController unit = tapped.transform.GetComponentInParent<UnitController>();
		if (unit != null)
		{
			SelectedUnit(unit);
			return;
		}

		HexController hex = tapped.transform.GetComponentInParent<HexController>();
		if (hex != null)
		{
			SelectedHex(hex);
			return;
		}

		SelectedNothing();
	}

	#endregion
}

using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Offers to pay lore to remove one status effect from an ordered unit. The buttons raise Confirm
/// or Cancel with the effect shown and hide the dialog; IsVisible stays true until then.
/// </summary>
public class GameUIDialogRemoveEffect : MonoBehaviour
{
	#region Data

	public UILabel LblUnitName;
	public UILabel LblStatusName;
	public UILabel LblInstructions;
	public UILabel LblLoreCost;
	public UISprite SpriteStatusIcon;
	public TweenScale TweenVisible;

	public event Action<IModifierStatus> Confirm = delegate { };
	public event Action<IModifierStatus> Cancel = delegate { };

	private IModifierStatus _model;
	private bool _isVisible;

	public bool IsVisible
	{
		get { return _isVisible; }
	}

	#endregion

	#region Public Methods

	public void ShowStatusEffect(UnitController unit, IModifierStatus statusEffect)
	{
		_model = statusEffect;
		_isVisible = true;

		LblUnitName.text = unit.UnitData.NameLocalized;
		LblStatusName.text = statusEffect.StatusName;
		LblInstructions.text = statusEffect.RemoveInstructions;
		LblLoreCost.text = statusEffect.LoreCostToRemove().ToString();
		SpriteStatusIcon.spriteName = statusEffect.StatusIcon;

		AudioController.Play(SoundHookID.UI_MenuSlideIn);
		gameObject.SetActive(true);
		StopAllCoroutines();
		FENVIBEXTools.ResetPlayForward(TweenVisible);
	}

	/// <summary>
	/// Called by the pay button.
	/// </summary>
	public void OnConfirmTapped()
	{
		if (!_isVisible)
		{
			return;
		}

		Hide();
		Confirm(_model);
	}

	/// <summary>
	/// Called by the decline button.
	/// </summary>
	public void OnCancelTapped()
	{
		if (!_isVisible)
		{
			return;
		}

		Hide();
		Cancel(_model);
	}

	#endregion

	#region Private Methods

	private void Hide()
	{
		_isVisible = false;
		AudioController.Play(SoundHookID.UI_MenuSlideOut);
		StartCoroutine(CoroutineHide());
	}

	private IEnumerator CoroutineHide()
	{
		yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(TweenVisible));
		gameObject.SetActive(false);
	}

	#endregion
}

using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A message dialog for a move the rules refuse, such as a deployment the player cannot afford.
/// Its button hides it and raises Confirm.
/// </summary>
public class GameUIDialogError : MonoBehaviour, IGameDialog
{
	#region Data

	private const string kKeyOverMaxDeployment = "UI_DeployWarning_OverMaxDeployment";
	private const string kKeyNoQuantity = "UI_DeployWarning_NoQuantity";
	private const string kKeyHeroLimitReached = "UI_DeployWarning_HeroLimitReached";

	public UILabel LblMessage;
	public TweenScale TweenVisible;

	public event Action Confirm = delegate { };

	#endregion

	#region Public Methods

	/// <summary>
	/// The localized text takes the mustered points, the limit and the unit's cost, in that order.
	/// </summary>
	public void ShowDialogUnitOverMaxDeployment(int ptsMustered, int maxMusterPoints, int unitCost)
	{
		ShowMessage(string.Format(Localization.Get(kKeyOverMaxDeployment), ptsMustered, maxMusterPoints, unitCost));
	}

	public void ShowDialogNoQuantity(string unitName)
	{
		ShowMessage(string.Format(Localization.Get(kKeyNoQuantity), unitName));
	}

	public void ShowDialogHeroLimitReached()
	{
		ShowMessage(Localization.Get(kKeyHeroLimitReached));
	}

	public void HideDialog()
	{
		if (GameUIManager.Instance.ActiveDialog == (IGameDialog)this)
		{
			GameUIManager.Instance.ActiveDialog = null;
		}

		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(CoroutineHide());
		}
	}

	/// <summary>
	/// Called by the dialog's button.
	/// </summary>
	public void OnConfirmTapped()
	{
		AudioController.Play(SoundHookID.UI_Button);
		HideDialog();
		Confirm();
	}

	#endregion

	#region Private Methods

	private void ShowMessage(string message)
	{
		// Set first: the manager hides the previous dialog, which may be this one, and the hide it
		// starts is stopped below.
		GameUIManager.Instance.ActiveDialog = this;
		AudioController.Play(SoundHookID.UI_MenuSlideIn);
		LblMessage.text = message;
		gameObject.SetActive(true);
		StopAllCoroutines();
		FENVIBEXTools.ResetPlayForward(TweenVisible);
	}

	private IEnumerator CoroutineHide()
	{
		yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(TweenVisible));
		gameObject.SetActive(false);
	}

	#endregion
}

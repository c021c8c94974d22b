using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The phase corner of the battle screen: the current phase's icon with its progress fill, the
/// advance button (raises PhaseTapped) and the warning shown before skipping units that could
/// still act (raises SkipConfirmed or SkipCancelled).
/// </summary>
public class GameUIPhaseArea : MonoBehaviour
{
	#region Data

	public UISprite SpritePhaseIcon;
	public UISprite SpritePhaseProgress;
	public GameObject ParentPhaseIcons;
	public TweenAlpha TweenIcons;
	public TweenPosition TweenVisible;

	public UISprite SpriteAdvanceButton;
	public GameObject AdvanceGlow;

	public GameObject ParentSkipWarning;
	public UILabel LabelSkipWarning;
	public TweenScale TweenSkipWarning;

	public event Action PhaseTapped = delegate { };
	public event Action SkipConfirmed = delegate { };
	public event Action SkipCancelled = delegate { };

	private PhaseBase _phase;

	/// <summary>
	/// While locked the advance button keeps its graphic, for example while the other player's
	/// phases run.
	/// </summary>
	public bool AdvanceGraphicLocked { get; set; }

	#endregion

	#region Public Methods

	public void LoadPhase(PhaseBase phase)
	{
		_phase = phase;
		SpritePhaseIcon.spriteName = phase.PhaseSpriteIcon;
		SpritePhaseProgress.fillAmount = 0f;
		HideSkipWarning();
	}

	/// <summary>
	/// Fills the icon of the loaded phase and lights the advance button once the phase is done.
	/// </summary>
	public void SetPhaseProgress(PhaseBase phase, float percentComplete)
	{
		if (phase != _phase)
		{
			return;
		}

		SpritePhaseProgress.fillAmount = Mathf.Clamp01(percentComplete);
		SetAdvancePhaseGlowActive(Mathf.Approximately(percentComplete, 1f));
	}

	public void SetAdvanceButtonGraphic(string spriteName)
	{
		if (AdvanceGraphicLocked)
		{
			return;
		}

		SpriteAdvanceButton.spriteName = spriteName;
	}

	public void SetAdvanceButtonVisible(bool isVisible)
	{
		SpriteAdvanceButton.gameObject.SetActive(isVisible);
	}

	public void SetAdvancePhaseGlowActive(bool isActive)
	{
		AdvanceGlow.SetActive(isActive);
	}

	/// <summary>
	/// Shows the advance button in the colour of the player about to advance.
	/// </summary>
	public void ShowPlayerAdvanceButton(PlayerController player)
	{
		SetAdvanceButtonVisible(true);
		SpriteAdvanceButton.color = player.Data.TintColor;
	}

	public void SetPhaseIconsVisible(bool isVisible)
	{
		ParentPhaseIcons.SetActive(isVisible);
	}

	/// <summary>
	/// Fades the phase icons in.
	/// </summary>
	public void ShowIcons()
	{
		SetPhaseIconsVisible(true);
		FENVIBEXTools.ResetPlayForward(TweenIcons);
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

	public void ShowSkipWarning(string warning)
	{
		LabelSkipWarning.text = warning;
		// Stops a hide still running, which would otherwise close this warning.
		StopAllCoroutines();
		ParentSkipWarning.SetActive(true);
		FENVIBEXTools.ResetPlayForward(TweenSkipWarning);
	}

	public void HideSkipWarning()
	{
		if (!ParentSkipWarning.activeSelf)
		{
			return;
		}

		// Coroutines cannot run on an inactive area, so there the warning closes at once.
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(CoroutineHideSkipWarning());
		}
		else
		{
			ParentSkipWarning.SetActive(false);
		}
	}

	#endregion

	#region Event Handlers

	/// <summary>
	/// Called by the advance button.
	/// </summary>
	public void OnAdvanceTapped()
	{
		AudioController.Play(SoundHookID.UI_Button);
		PhaseTapped();
	}

	/// <summary>
	/// Called by the warning's confirm button.
	/// </summary>
	public void OnSkipConfirmTapped()
	{
		SkipConfirmed();
	}

	/// <summary>
	/// Called by the warning's cancel button.
	/// </summary>
	public void OnSkipCancelTapped()
	{
		SkipCancelled();
	}

	#endregion

	#region Private Methods

	private IEnumerator CoroutineHideSkipWarning()
	{
		yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(TweenSkipWarning));
		ParentSkipWarning.SetActive(false);
	}

	#endregion
}

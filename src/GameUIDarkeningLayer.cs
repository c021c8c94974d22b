using System.Collections;
using UnityEngine;

/// <summary>
/// A darkening overlay behind dialogs. It fades in on ShowDarkening and fades out, then turns
/// itself off, on HideDarkening; while IsLocked, HideDarkening is ignored.
/// </summary>
public class GameUIDarkeningLayer : MonoBehaviour
{
	public TweenAlpha TweenVisible;

	private bool _isActive;

	/// <summary>
	/// True from ShowDarkening until HideDarkening starts the fade out.
	/// </summary>
	public bool IsActive
	{
		get { return _isActive; }
	}

	/// <summary>
	/// Set by a dialog that must keep the darkening while other code hides its own dialogs.
	/// </summary>
	public bool IsLocked { get; set; }

	public void ShowDarkening()
	{
		_isActive = true;
		gameObject.SetActive(true);
		// A fade out still running would otherwise turn the layer off after this show.
		StopAllCoroutines();
		TweenVisible.PlayForward();
	}

	public void HideDarkening()
	{
		if (IsLocked || !_isActive)
		{
			return;
		}

		_isActive = false;
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(CoroutineHideDarkening());
		}
	}

	private IEnumerator CoroutineHideDarkening()
	{
		yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(TweenVisible));
		gameObject.SetActive(false);
	}
}

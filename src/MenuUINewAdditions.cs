/*
 * Patch-notes popup shown once per app version. HasNewUpdates compares the stored version key with
 * the current version. Show records the current version, builds one label per note from a text
 * asset, then slides the panel in and darkens the screen. Hide reverses both tweens before
 * deactivating the object.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class MenuUINewAdditions : MonoBehaviour
{
	private const string kPlayerPrefPatchNotes = "LatestPatchNotes";

	#region Serialized Variables

	public UIGrid GridAdditions;
	public TextAsset TextPatchNotes;
	public GameObject PrefabNote;

	public TweenPosition TweenSlideIn;
	public UILabel LabelTitle;
	public TweenAlpha TweenScreenDarken;

	#endregion

	public bool HasNewUpdates()
	{
		// With no stored value the default 1.0.0 is compared, so a fresh install reports updates
		// unless the build is that version.
		string patchedVersion = PlayerPrefs.GetString(kPlayerPrefPatchNotes, "1.0.0");
		return (Version.RawVersion != patchedVersion);
	}

	public void Show()
	{
		gameObject.SetActive(true);

		StartCoroutine(CoroutineShowNotes());

		// Stored immediately, before the notes finish loading, so HasNewUpdates turns false for
		// this version right away.
		PlayerPrefs.SetString(kPlayerPrefPatchNotes, Version.RawVersion);
	}

	public void Hide()
	{
		StartCoroutine(CoroutineHideNotes());
	}
	
	private IEnumerator CoroutineShowNotes()
	{
		yield return StartCoroutine(CoroutineLoadPatchNotes());

		if (TweenSlideIn != null)
		{
			TweenSlideIn.ResetToBeginning();
			TweenSlideIn.ResetPlayForward();
		}

		if (TweenScreenDarken != null)
		{
			TweenScreenDarken.gameObject.SetActive(true);
			TweenScreenDarken.ResetToBeginning();
			TweenScreenDarken.ResetPlayForward();
		}
	}
	
	private IEnumerator CoroutineHideNotes()
	{
		if (TweenScreenDarken != null)
		{
			TweenScreenDarken.ResetPlayReverse();
		}

		if (TweenSlideIn != null)
		{
			yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(TweenSlideIn));
		}

		if (TweenScreenDarken != null)
		{
			TweenScreenDarken.gameObject.SetActive(false);
		}
		
		gameObject.SetActive(false);
	}
	
	private IEnumerator CoroutineLoadPatchNotes()
	{
		if (TextPatchNotes == null || GridAdditions == null)
		{
			yield break;
		}

		// Each note runs lazily from the › character to the next %, across line breaks; group 1
		// keeps the text without the %.
		MatchCollection matches = Regex.Matches(TextPatchNotes.text, "(›.+?)%", RegexOptions.Singleline);
		if (matches == null || matches.Count == 0)
		{
			yield break;
		}

		if (LabelTitle != null)
		{
			LabelTitle.text = string.Format("New in version {0}!", Version.RawVersion);
		}

		GameObject newObject = null;
		UILabel curLabel = null;
		Match curMatch = null;
		for (int i = 0; i < matches.Count; ++i)
		{
			curMatch = matches[i];
			
			if (curMatch == null || string.IsNullOrEmpty(curMatch.Value))
			{
				continue;
			}

			newObject = Instantiate(PrefabNote) as GameObject;

			if (newObject == null)
			{
				yield break;
			}

			curLabel = newObject.GetComponent<UILabel>();
			curLabel.text = curMatch.Groups[1].Value;
			GridAdditions.AddChild(curLabel.transform);
			curLabel.transform.localScale = Vector3.one;

			// One note is added per frame, and the grid is repositioned once after all of them are
			// in.
			yield return null;
		}

		GridAdditions.Reposition();
	}

	#region Unity Event Handlers

	public void OnTap()
	{
		Hide();
	}

	#endregion
}

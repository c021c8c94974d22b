using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// A player's progress toward their win condition: with scoreboard data a row of pips, one per
/// point of the goal, lit up to the score; without (the deathmatch display) no pips. A win
/// condition may show a value of its own, such as gold taken, in the value label.
/// </summary>
public class GameUIScoreboard : MonoBehaviour
{
	#region Nested Types

	/// <summary>
	/// What a win condition's scoreboard shows: its title, read from the win condition's type, and
	/// the number of pips, set by the win condition from its goal or round limit.
	/// </summary>
	public class ScoreboardData
	{
		private const string kTitleKeyPrefix = "UI_Scoreboard_";

		/// <summary>
		/// Localization key of the title, for example UI_Scoreboard_VictoryPoint.
		/// </summary>
		public string TitleKey;

		public int NumPips;

		public ScoreboardData(XElement xmlWinCondition)
		{
			XAttribute type = xmlWinCondition.Attribute("type");
			TitleKey = type != null ? kTitleKeyPrefix + type.Value : string.Empty;
		}
	}

	#endregion

	#region Data

	private const string kSpritePipFull = "ScorePipFull";
	private const string kSpritePipEmpty = "ScorePipEmpty";

	public UILabel LblTitle;
	public UILabel LblValue;
	public UIGrid LayoutPips;
	public GameObject PipTemplate;
	public TweenAlpha TweenVisible;

	private List<UISprite> _pips = new List<UISprite>();
	private int _score;

	#endregion

	#region Public Methods

	/// <summary>
	/// Shows the win condition's scoreboard; a win condition without scoreboard data gets the
	/// deathmatch display. The value label is left as it is.
	/// </summary>
	public void Initialize(WinConditionBase winCondition)
	{
		ScoreboardData data = winCondition.ScoreboardData;
		PipTemplate.SetActive(false);

		bool hasPips = data != null && data.NumPips > 0;
		LayoutPips.gameObject.SetActive(hasPips);
		LblTitle.text = (data != null && !string.IsNullOrEmpty(data.TitleKey)) ? Localization.Get(data.TitleKey) : string.Empty;
		if (hasPips)
		{
			CreatePips(data.NumPips);
			LightPips();
		}

		gameObject.SetActive(true);
		StopAllCoroutines();
		TweenVisible.PlayForward();
	}

	/// <summary>
	/// Lights the pips below the score, for example 2 of 5.
	/// </summary>
	public void SetScore(int score)
	{
		_score = score;
		LightPips();
	}

	public void ShowScoreboardLabelWithValue(int value)
	{
		LblValue.gameObject.SetActive(true);
		LblValue.text = value.ToString();
	}

	public IEnumerator CoroutineHideScoreboard()
	{
		if (!gameObject.activeInHierarchy)
		{
			yield break;
		}

		yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(TweenVisible));
		gameObject.SetActive(false);
	}

	#endregion

	#region Private Methods

	private void LightPips()
	{
		for (int i = 0; i < _pips.Count; i++)
		{
			_pips[i].spriteName = i < _score ? kSpritePipFull : kSpritePipEmpty;
		}
	}

	/// <summary>
	/// Adds or removes pips at the end until there are numPips.
	/// </summary>
	private void CreatePips(int numPips)
	{
		while (_pips.Count < numPips)
		{
			GameObject pip = NGUITools.AddChild(LayoutPips.gameObject, PipTemplate);
			pip.SetActive(true);
			_pips.Add(pip.GetComponent<UISprite>());
		}

		while (_pips.Count > numPips)
		{
			Destroy(_pips[_pips.Count - 1].gameObject);
			_pips.RemoveAt(_pips.Count - 1);
		}

		LayoutPips.Reposition();
	}

	#endregion
}

using System.Collections;
using UnityEngine;

/// <summary>
/// The end of game dialog: victory, defeat or tie as the local player sees it (in pass and play
/// the winner's victory), why the game ended, and both players' scores. Its continue button leaves
/// for the campaign map or the main menu.
/// </summary>
public class GameUIResultDialog : MonoBehaviour
{
	#region Data

	private const string kTitleKeyPrefix = "UI_GameResult_";

	public UILabel LblTitle;
	public UILabel LblDescription;
	public GameUIVictoryPlayer[] PlayerEntries;
	public TweenScale TweenVisible;

	#endregion

	#region Public Methods

	/// <summary>
	/// Ends once the dialog is fully shown.
	/// </summary>
	public IEnumerator CoroutineShowResult(GameResult result)
	{
		GameController gameController = GameController.Instance;

		GameResult.ResultType resultType = GameResult.ResultType.Defeat;
		if (result.Result == GameResult.GameOverID.GameOver_Tie)
		{
			resultType = GameResult.ResultType.Tie;
		}
		else if (gameController.CurrentMission.IsPassAndPlay || result.WinningPlayerID == gameController.LocalPlayer.Data.ID)
		{
			resultType = GameResult.ResultType.Victory;
		}

		LblTitle.text = Localization.Get(kTitleKeyPrefix + resultType);
		LblDescription.text = result.GetMissionResultDescription(resultType, gameController.CurrentMission.MissionID);

		// Entry i shows player i.
		for (int i = 0; i < PlayerEntries.Length; i++)
		{
			PlayerController player = gameController.GetPlayerForID(i);
			PlayerEntries[i].LoadPlayer(player, player.Data.Score);
		}

		AudioController.Play(SoundHookID.UI_MenuSlideIn);
		gameObject.SetActive(true);
		yield return StartCoroutine(FENVIBEXTools.CoroutinePlayForward(TweenVisible));
	}

	#endregion

	#region Event Handlers

	/// <summary>
	/// Called by the continue button.
	/// </summary>
	public void OnContinueTapped()
	{
		AudioController.Play(SoundHookID.UI_Button);
		if (GameController.Instance.IsCampaignGame)
		{
			GameController.Instance.ReturnToMap();
		}
		else
		{
			GameController.Instance.ReturnToMainMenu();
		}
	}

	#endregion
}

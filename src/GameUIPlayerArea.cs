using UnityEngine;

/// <summary>
/// One player's corner of the battle screen: their name, their scoreboard and the shield shown
/// while they hold a defensive lore card. Slides in with Show and out with Hide.
/// </summary>
public class GameUIPlayerArea : MonoBehaviour
{
	#region Data

	public UILabel LblPlayerName;
	public TweenPosition TweenVisible;

	public GameUIScoreboard Scoreboard;
	public GameUILoreShieldSprite DefensiveLore;

	protected PlayerController _model;

	/// <summary>
	/// The player loaded last, or null before the first LoadPlayer.
	/// </summary>
	public PlayerController Model
	{
		get { return _model; }
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// The name shows only when asked, as in network games; loadFull is for areas that show more
	/// of the player than the name.
	/// </summary>
	public virtual void LoadPlayer(PlayerController player, bool loadFull, bool showPlayerName = false)
	{
		_model = player;

		LblPlayerName.gameObject.SetActive(showPlayerName);
		LblPlayerName.text = player.Data.PlayerName;
	}

	public void Show()
	{
		gameObject.SetActive(true);
		TweenVisible.PlayForward();
	}

	public void Hide()
	{
		TweenVisible.PlayReverse();
	}

	/// <summary>
	/// Puts the area at its hidden position at once, with no slide.
	/// </summary>
	public void HideImmediate()
	{
		TweenVisible.tweenFactor = 0f;
		TweenVisible.Sample(0f, false);
		TweenVisible.enabled = false;
	}

	#endregion
}

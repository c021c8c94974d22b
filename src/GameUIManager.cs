/*
 * Holds the single game UI manager, set in Awake, and gives access to each UI area and dialog
 * assigned in the inspector. Per-player updates for lore count, hidden lore, defensive shield and
 * score go to the enemy area when the player is that area's model. Otherwise most of them go to
 * the player area. One dialog is tracked as active at a time: assigning a new one hides the old
 * one and raises DialogShowing or DialogDone. Screen pixels are converted to UI units with the
 * UIRoot's pixel size adjustment.
 */
using UnityEngine;

public class GameUIManager : MonoBehaviour {
	public static string kTag 								= "UIManager";
	public enum NotificationType { Text, Lore, Command }

	[SerializeField]
	private GameUISelectionArea _UISelectionArea			= null;
	public GameUISelectionArea SelectionArea {
		get {
			return _UISelectionArea;
		}
	}
	[SerializeField]
	private GameUILoreArea _LoreArea						= null;
	public GameUILoreArea LoreArea {
		get {
			return _LoreArea;
		}
	}
	
	[SerializeField]
	private GameUIEnemyArea _enemyArea						= null;
	public GameUIEnemyArea EnemyArea {
		get {
			return _enemyArea;
		}
	}
	
	/// <summary>
	/// The player's own area uses the same GameUIEnemyArea type as the enemy area.
	/// </summary>
	[SerializeField]
	private GameUIEnemyArea _playerArea						= null;
	public GameUIEnemyArea PlayerArea {
		get {
			return _playerArea;
		}
	}

	[SerializeField]
	private GameUICommandPhase _CommandArea					= null;
	public GameUICommandPhase CommandArea {
		get {
			return _CommandArea;
		}
	}

	[SerializeField]
	private GameUINewPlayerDialog _newPlayerDialog			= null;
	public GameUINewPlayerDialog DialogNewPlayer {
		get {
			return _newPlayerDialog;
		}
	}

	[SerializeField]
	private GameUIResultDialog _resultDialog				= null;
	public GameUIResultDialog DialogResult {
		get {
			return _resultDialog;
		}
	}

	[SerializeField]
	private GameUIDeploymentArea _deployment				= null;
	public GameUIDeploymentArea DeploymentArea {
		get {
			return _deployment;
		}
	}
		
	[SerializeField]
	private GameUICombatResults _combat						= null;
	public GameUICombatResults CombatArea {
		get {
			return _combat;
		}
	}

	[SerializeField]
	private GameUIPhaseArea _phaseProgress					= null;
	public GameUIPhaseArea PhaseArea {
		get {
			return _phaseProgress;
		}
	}

	[SerializeField]
	private GameUIStartArea _startArea						= null;
	public GameUIStartArea MissionStartArea {
		get {
			return _startArea;
		}
	}

	[SerializeField]
	private GameUINotificationArea _notificationArea		= null;
	public GameUINotificationArea NotificationArea {
		get {
			return _notificationArea;
		}
	}

	[SerializeField]
	private GameUIGoalDialog _goalDialog					= null;
	public GameUIGoalDialog GoalDialog {
		get {
			return _goalDialog;
		}
	}
	[SerializeField]
	private GameUIPersonDialog _personDialog				= null;
	public GameUIPersonDialog PersonDialog {
		get {
			return _personDialog;
		}
	}
	[SerializeField]
	private GameUIDialogError _genericError					= null;
	public GameUIDialogError ErrorDialog {
		get {
			return _genericError;
		}
	}

	[SerializeField]
	private GameUIMenu _gameMenu							= null;
	public GameUIMenu InGameMenu {
		get {
			return _gameMenu;
		}
	}

	[SerializeField]
	private UIRoot rootUI									= null;
	public UIRoot RootUI {
		get {
			return rootUI;
		}
	}

	[SerializeField]
	private GameUIDarkeningLayer _dialogDarkening			= null;
	public GameUIDarkeningLayer DialogDarkening {
		get {
			return _dialogDarkening;
		}
	}
	[SerializeField]
	private GameUIDarkeningLayer _darkeningAllUI			= null;
	public GameUIDarkeningLayer DarkeningAllUI {
		get {
			return _darkeningAllUI;
		}
	}
	
	[SerializeField]
	private GameUIDialogRemoveEffect _dialogRemoveStatusEffect	= null;
	public GameUIDialogRemoveEffect DialogRemoveEffect {
		get {
			return _dialogRemoveStatusEffect;
		}
	}

	[SerializeField]
	private GameUINetworkTimer _timerArea	= null;
	public GameUINetworkTimer TimerArea {
		get {
			return _timerArea;
		}
	}


	private IGameDialog _activeDialog;
	private bool _activeDialogLocked;
	/// <summary>
	/// The lock blocks re-entry, so an assignment made from HideDialog or from a DialogShowing or
	/// DialogDone handler is ignored. Assigning null hides the current dialog and raises
	/// DialogDone. Assigning the dialog that is already active hides it, then raises DialogShowing.
	/// </summary>
	public IGameDialog ActiveDialog {
		get {
			return _activeDialog;
		}
		set {
			if (_activeDialogLocked) {
				return;
			}
			
			_activeDialogLocked = true;
			if (_activeDialog != null) {
				_activeDialog.HideDialog();
			}
			_activeDialog = value;
			if (_activeDialog == null) {
				DialogDone();
			} else {
				DialogShowing();
			}
			_activeDialogLocked = false;
		}
	}
	public event System.Action MenuTapped					= delegate() { };

	/// <summary>
	/// These start as empty delegates so they can be invoked without subscribers. OnDestroy clears
	/// them.
	/// </summary>
	public event System.Action DialogShowing				= delegate() { };
	public event System.Action DialogDone					= delegate() { };

	public UICamera camUI;

	public UISprite SpriteMenuButton;
	public TweenPosition[] TweensPosBG;

	private static GameUIManager _instance;
	public static GameUIManager Instance {
		get {
			return _instance;
		}
	}

	void Awake() {
		// A second manager destroys only this component, not its GameObject, and skips all setup.
		if (_instance != null && _instance != this) {
			Destroy(this);
			return;
		}
		_instance = this;
		
		// The command area, dialog darkening and remove-effect dialog start hidden, and the
		// notification area starts active.
		_CommandArea.HideAnimated();
		
		_dialogDarkening.gameObject.SetActive(false);
		_dialogRemoveStatusEffect.gameObject.SetActive(false);
		_notificationArea.gameObject.SetActive(true);
		
		if (DebugBehaviour.IsDebugMode()) {
			EnableDebugElements();
		}
	}

	void OnDestroy() {
		if (_instance == this) {
			_instance = null;
		}
		// Clearing the events drops every subscriber reference that the manager holds.
		MenuTapped = null;
		DialogDone = null;
		DialogShowing = null;
	}

	public void ShowInGameMenu() {
		_gameMenu.ShowDialog();
	}

	public void SetBottomEdgeVisible(bool isVisible) {
		// Each background tween plays forward to show the bottom edge and in reverse to hide it.
		for (int i = 0; i < TweensPosBG.Length; i++) {
			if (isVisible) {
				TweensPosBG[i].PlayForward();
			} else {
				TweensPosBG[i].PlayReverse();
			}
		}
	}
	
	public void ShowLoreQtyChange(PlayerController player) {
		if (player == null) {
			return;
		}

		// Any player who isn't the enemy area's model updates the player area, which always uses
		// SetLoreQty. The local player also updates the lore area.
		if (EnemyArea.Model == player) {
			EnemyArea.ShowNewLoreQty(player.Data.LoreCount);
		} else {
			PlayerArea.SetLoreQty(player.Data.LoreCount);
		}
		
		if (player.IsLocalPlayer) {
			LoreArea.ShowLoreQtyChange(player.Data.LoreCount);
		}
	}

	public void SetLoreQtyForPlayer(PlayerController player) {
		if (player == null) {
			return;
		}
		
		if (EnemyArea.Model == player) {
			EnemyArea.SetLoreQty(player.Data.LoreCount);
		} else {
			PlayerArea.SetLoreQty(player.Data.LoreCount);
		}
		
		if (player.IsLocalPlayer) {
			LoreArea.SetLoreQty(player.Data.LoreCount);
		}		
	}
	
	public void SetHiddenLoreAmountForPlayer(PlayerController player, int hiddenLoreQty) {
		if (player == null) {
			return;
		}
		
		// Unlike the lore count methods, a player that matches neither area is ignored here.
		if (EnemyArea.Model == player) {
			EnemyArea.HiddenLore = hiddenLoreQty;
		} else if (PlayerArea.Model == player) {
			PlayerArea.HiddenLore = hiddenLoreQty;
		}
	}
	
	public void ShowLoreShieldForPlayer(PlayerController player) {
		if (player == null) {
			return;
		}
		GameUIPlayerArea playerArea = GetPlayerAreaForPlayer(player);
		playerArea.DefensiveLore.Show();
	}

	public void HideLoreShieldForPlayer(PlayerController player) {
		if (player == null) {
			return;
		}

		GameUIPlayerArea playerArea = GetPlayerAreaForPlayer(player);
		playerArea.DefensiveLore.Hide();
	}
	/// <summary>
	/// Any player who isn't the enemy area's model, including one with no area, gets the player
	/// area.
	/// </summary>
	public GameUIPlayerArea GetPlayerAreaForPlayer(PlayerController player) {
		if (EnemyArea.Model == player) {
			return EnemyArea;
		}
		return PlayerArea;
	}
	public void UpdateScoreForPlayer(PlayerController player) {
		if (player == null) {
			return;
		}

        GameUIPlayerArea playerArea = GetPlayerAreaForPlayer(player);
        // The method stops quietly if the area or its scoreboard is missing.
        if (playerArea == null)
        {
            return;
        }

		GameUIScoreboard score = playerArea.Scoreboard;
        if (score == null)
        {
            return;
        }

		score.SetScore(player.Data.Score);
	}

	/// <summary>
	/// With pixelSizeAdjustment 2, the screen point (100,50,0) becomes (200,100,0) in UI units.
	/// </summary>
	public Vector3 ScreenSpaceIntoUISpace(Vector3 screenPos) {
		float conversion = rootUI.pixelSizeAdjustment;

		return screenPos * conversion;
	}

	/// <summary>
	/// For a 1280x720 screen with an adjustment of 1.5, this gives 1920x1080 UI units.
	/// </summary>
	public Vector2 ScreenSpaceDimensions() {
		return new Vector2 { x = Screen.width * rootUI.pixelSizeAdjustment,
			y = Screen.height * rootUI.pixelSizeAdjustment };
	}

	private void OnMenuButtonClicked() {
		MenuTapped();
	}
	
	private void EnableDebugElements() {
		// Passing true also finds inactive debug objects, which are the ones that need switching
		// on.
		DebugBehaviour[] debugElements = GetComponentsInChildren<DebugBehaviour>(true);
		if (debugElements != null) {
			for (int i = 0; i < debugElements.Length; i++) {
				if (debugElements[i] != null) {
					debugElements[i].gameObject.SetActive(true);
				}
			}
		}
	}
}

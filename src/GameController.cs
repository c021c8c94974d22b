using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The battle scene's controller. It starts the battle (the mission PersistentGameObject names,
/// its two players and the board), runs the phases one after another and the turns of the two
/// players, keeps the selection, and ends the game when a win condition is met, time runs out or
/// the other device is gone.
/// </summary>
public class GameController : MonoBehaviour
{
	#region Nested Types

	/// <summary>
	/// The battle's players' data, for code that outlives or precedes the scene's objects.
	/// </summary>
	public class GameState
	{
		public List<PlayerData> PlayerList = new List<PlayerData>();
	}

	#endregion

	#region Constants

	private const int kNumPlayers = 2;

	/// <summary>
	/// The player who takes the first turn of each round.
	/// </summary>
	private const int kStartingPlayerID = 0;

	/// <summary>
	/// Seconds without a heartbeat from the other device before it counts as disconnected; it
	/// sends one every 3 seconds.
	/// </summary>
	private const float kHeartbeatTimeout = 15f;

	#endregion

	#region Data

	[SerializeField] private Transform _unitsParent;

	private PlayerController[] _players;
	private PlayerController _currentPlayer;
	private PlayerController _localPlayer;
	private PhaseBase _currentPhase;
	private Mission _currentMission;
	private UnitController _selectedUnit;

	private int _turnCount;
	private int _roundCount;
	private bool _isGameOver;
	private bool _isEndingGame;
	private float _lastHeartbeatTime;

	/// <summary>
	/// Set while a phase ends and the next begins; a transition asked for meanwhile (a phase that
	/// finishes at once) waits here until the events of this one are raised.
	/// </summary>
	private bool _isTransitioning;
	private Action _pendingTransition;

	private static GameController _instance;

	public static GameState CurrentGameState = new GameState();

	#endregion

	#region Events

	public event Action<PlayerController> PlayerTurnBegin = delegate { };
	public event Action<PlayerController> PlayerTurnEnd = delegate { };
	public event Action<PhaseBase> PhaseBegan = delegate { };
	public event Action<PhaseBase> PhaseEnded = delegate { };

	/// <summary>
	/// Raised when the application is about to be paused, for the phases to keep what they need.
	/// </summary>
	public event Action Saving = delegate { };

	#endregion

	#region Properties

	public static GameController Instance
	{
		get { return _instance; }
	}

	public Mission CurrentMission
	{
		get { return _currentMission; }
	}

	/// <summary>
	/// The player whose turn it is.
	/// </summary>
	public PlayerController CurrentPlayer
	{
		get { return _currentPlayer; }
	}

	/// <summary>
	/// The player this device plays: in a network game the one with this device's net id,
	/// otherwise the human player (player 0 when both are AI). In pass and play, whoever's turn it
	/// is. Fixed once the mission has loaded; while it loads, worked out from what is known so far.
	/// </summary>
	public PlayerController LocalPlayer
	{
		get { return _localPlayer != null ? _localPlayer : FindLocalPlayer(); }
	}

	public PhaseBase CurrentPhase
	{
		get { return _currentPhase; }
	}

	public UnitController SelectedUnit
	{
		get { return _selectedUnit; }
	}

	/// <summary>
	/// The command card the current player played this turn; cleared at the end of the turn.
	/// </summary>
	public CommandCardBase PlayedCommandCard { get; set; }

	/// <summary>
	/// Set while a utility (a lore card's or the attack phase's target pick) runs.
	/// </summary>
	public bool IsUtilityRunning { get; set; }

	/// <summary>
	/// Turns ended so far; the end-turn phase counts them.
	/// </summary>
	public int TurnCount
	{
		get { return _turnCount; }
		set { _turnCount = value; }
	}

	/// <summary>
	/// Rounds completed so far; 0 during the opening round.
	/// </summary>
	public int RoundCount
	{
		get { return _roundCount; }
	}

	public bool IsGameOver
	{
		get { return _isGameOver; }
		set { _isGameOver = value; }
	}

	public bool IsCurrentPlayerLocalPlayer
	{
		get { return _currentPlayer == LocalPlayer; }
	}

	public bool AIvsAI
	{
		get { return _players.All(player => player.IsAI); }
	}

	/// <summary>
	/// A game set up in the skirmish lobby (a mission XML of its own) rather than a mission file.
	/// </summary>
	public bool IsCustomGame
	{
		get { return _currentMission is CustomMission; }
	}

	public bool IsCampaignGame
	{
		get { return GetCampaignData() != null; }
	}

	/// <summary>
	/// The parent of every unit on the board.
	/// </summary>
	public Transform UnitsParentTransform
	{
		get { return _unitsParent; }
	}

	#endregion

	#region Unity

	private void Awake()
	{
		if (_instance != null && _instance != this)
		{
			DebugBehaviour.Log("Duplicate GameController destroying");
			Destroy(gameObject);
			return;
		}
		_instance = this;

		if (_unitsParent == null)
		{
			GameObject units = new GameObject("Units");
			units.transform.parent = transform;
			_unitsParent = units.transform;
		}

		// The players are the PlayerControllers under this object; missing ones are made.
		PlayerController[] found = GetComponentsInChildren<PlayerController>(true);
		_players = new PlayerController[kNumPlayers];
		CurrentGameState = new GameState();
		for (int i = 0; i < kNumPlayers; ++i)
		{
			_players[i] = i < found.Length ? found[i] : CreatePlayer(i);
			_players[i].Data.ID = i;
			_players[i].IsStartingPlayer = (i == kStartingPlayerID);
			CurrentGameState.PlayerList.Add(_players[i].Data);
		}
		_currentPlayer = GetPlayerForID(kStartingPlayerID);

		// The mission the menu chose: the lobby's own XML for a skirmish, else the mission file.
		PersistentGameObject persistent = PersistentGameObject.Instance;
		_currentMission = persistent.CustomMissionXML != null
			? new CustomMission(persistent.CustomMissionXML)
			: new Mission(persistent.ActiveMission);
	}

	private void Start()
	{
		StartCoroutine(CoroutineStartGame());
	}

	private void OnApplicationPause(bool isPaused)
	{
		if (isPaused)
		{
			Saving();
		}
	}

	private void OnDestroy()
	{
		if (_instance != this)
		{
			return;
		}

		if (_currentMission != null)
		{
			_currentMission.Cleanup();
		}
		AIBaseLogic.ShutdownAI();
		CurrentGameState.PlayerList.Clear();
		_instance = null;
	}

	#endregion

	#region Players

	public PlayerController GetPlayerForID(int playerID)
	{
		for (int i = 0; i < _players.Length; ++i)
		{
			if (_players[i].Data.ID == playerID)
			{
				return _players[i];
			}
		}
		return null;
	}

	/// <summary>
	/// The player whose turn comes after the current player's.
	/// </summary>
	public PlayerController GetNextPlayer()
	{
		return GetEnemyToPlayer(_currentPlayer);
	}

	public PlayerController GetEnemyToPlayer(PlayerController player)
	{
		return _players[0] == player ? _players[1] : _players[0];
	}

	#endregion

	#region Flow

	/// <summary>
	/// Ends the current phase, then begins the phase T (the component of that type on this object,
	/// added the first time). PhaseEnded is raised after the old phase ends, PhaseBegan after the
	/// new one began.
	/// </summary>
	public void TransitionToPhase<T>() where T : PhaseBase
	{
		if (_isTransitioning)
		{
			_pendingTransition = TransitionToPhase<T>;
			return;
		}
		_isTransitioning = true;

		PhaseBase oldPhase = _currentPhase;
		if (oldPhase != null)
		{
			oldPhase.EndPhase();
			PhaseEnded(oldPhase);
			// A phase's state is its own: each phase starts as a new component and the old one goes.
			Destroy(oldPhase);
		}

		T newPhase = gameObject.AddComponent<T>();

		DebugBehaviour.Log("Phase: " + oldPhase + " -> " + newPhase);
		_currentPhase = newPhase;
		newPhase.BeginPhase();
		PhaseBegan(newPhase);

		_isTransitioning = false;
		if (_pendingTransition != null)
		{
			Action nextTransition = _pendingTransition;
			_pendingTransition = null;
			nextTransition();
		}
	}

	/// <summary>
	/// Hands the turn to the next player. A round ends when the turn comes back to the starting
	/// player.
	/// </summary>
	public void EndTurn()
	{
		PlayerController endingPlayer = _currentPlayer;
		PlayerTurnEnd(endingPlayer);

		_currentPlayer = GetEnemyToPlayer(endingPlayer);
		if (_currentPlayer.IsStartingPlayer)
		{
			++_roundCount;
		}

		// Both players of pass and play sit at this device; each plays as the local player in turn.
		if (_currentMission.IsPassAndPlay)
		{
			_localPlayer = _currentPlayer;
		}

		_currentPlayer.Data.PlayedDefensiveLoreCardThisTurn = false;

		DebugBehaviour.Log(string.Format("Turn {0} (round {1}): {2}", _turnCount, _roundCount, _currentPlayer));
		PlayerTurnBegin(_currentPlayer);
	}

	#endregion

	#region Selection

	/// <summary>
	/// Selects the unit (null clears the selection); false when nothing ends up selected, as for a
	/// unit that is dead or leaving the board.
	/// </summary>
	public bool SelectUnit(UnitController unit)
	{
		if (unit != null && (unit.IsDestroying || unit.UnitData.IsDead))
		{
			unit = null;
		}

		if (_selectedUnit != null && _selectedUnit != unit)
		{
			_selectedUnit.SetUnitSelected(false);
		}

		_selectedUnit = unit;
		if (unit != null)
		{
			unit.SetUnitSelected(true);
			HexBoard.SelectHex(unit.CurrentHex);
		}
		else
		{
			HexBoard.UnselectHex();
		}

		GameUIManager.Instance.SelectionArea.LoadUnitSelection(unit);
		return unit != null;
	}

	/// <summary>
	/// Drops the selection; the hex marker stays when unselectHex is false.
	/// </summary>
	public void DeselectCurrentUnit(bool unselectHex)
	{
		if (_selectedUnit != null)
		{
			_selectedUnit.SetUnitSelected(false);
		}
		_selectedUnit = null;

		if (unselectHex)
		{
			HexBoard.UnselectHex();
		}

		GameUIManager.Instance.SelectionArea.LoadUnitSelection(null);
	}

	#endregion

	#region UI

	/// <summary>
	/// The player panels: in pass and play player 0 and player 1 in fixed seats, otherwise this
	/// device's player and the opponent.
	/// </summary>
	public void LoadPlayerAreas()
	{
		GameUIManager gameUI = GameUIManager.Instance;
		if (_currentMission.IsPassAndPlay)
		{
			gameUI.PlayerArea.LoadPlayer(GetPlayerForID(0), true, false);
			gameUI.EnemyArea.LoadPlayer(GetPlayerForID(1), true, false);
		}
		else
		{
			gameUI.PlayerArea.LoadPlayer(LocalPlayer, false, NetworkController.IsNetGameConnected);
			gameUI.EnemyArea.LoadPlayer(GetEnemyToPlayer(LocalPlayer), true, false);
		}

		UpdateScoreboard();
	}

	/// <summary>
	/// Shows each loaded player panel's win condition and score.
	/// </summary>
	public void UpdateScoreboard()
	{
		GameUIManager gameUI = GameUIManager.Instance;
		UpdateScoreboard(gameUI.PlayerArea);
		UpdateScoreboard(gameUI.EnemyArea);
	}

	#endregion

	#region Game Over

	/// <summary>
	/// Asks both players' win conditions whether the game is won. When both are, the higher score
	/// wins and equal scores tie.
	/// </summary>
	public void CheckGameOver()
	{
		if (_isGameOver || _currentMission == null || !_currentMission.IsInitialized)
		{
			return;
		}

		GameResult.GameOverID reason0;
		GameResult.GameOverID reason1;
		bool player0Won = _currentMission.Player0WinCondition.HasPlayerWon(out reason0);
		bool player1Won = _currentMission.Player1WinCondition.HasPlayerWon(out reason1);
		if (!player0Won && !player1Won)
		{
			return;
		}

		GameResult result;
		if (player0Won && player1Won)
		{
			int score0 = GetPlayerForID(0).Data.Score;
			int score1 = GetPlayerForID(1).Data.Score;
			result = score0 == score1
				? new GameResult(-1, GameResult.GameOverID.GameOver_Tie)
				: (score0 > score1 ? new GameResult(0, reason0) : new GameResult(1, reason1));
		}
		else
		{
			result = player0Won ? new GameResult(0, reason0) : new GameResult(1, reason1);
		}

		StartCoroutine(CoroutineEndGame(result));
	}

	/// <summary>
	/// Ends the game with the result, once: the clocks stop, the board stops listening, a
	/// campaign records the mission's outcome, a mission the local player won gives its rewards,
	/// and the result dialog shows.
	/// </summary>
	public IEnumerator CoroutineEndGame(GameResult result)
	{
		if (_isEndingGame)
		{
			yield break;
		}
		_isEndingGame = true;
		_isGameOver = true;

		DebugBehaviour.Log("Game over: " + result);
		NetworkGameTimer.StopAllTimers();
		if (_currentPhase != null)
		{
			_currentPhase.PausePhase();
		}

		bool localPlayerWon = !LocalPlayer.IsAI && result.WinningPlayerID == LocalPlayer.Data.ID;
		if (localPlayerWon && !IsCustomGame)
		{
			_currentMission.TriggerRewards();
		}
		RecordCampaignResult(localPlayerWon);

		yield return StartCoroutine(GameUIManager.Instance.DialogResult.CoroutineShowResult(result));
	}

	/// <summary>
	/// The player who ran out of time loses.
	/// </summary>
	public void TimeoutGame(int playerIDTimedOut)
	{
		PlayerController timedOut = GetPlayerForID(playerIDTimedOut);
		StartCoroutine(CoroutineEndGame(new GameResult(GetEnemyToPlayer(timedOut).Data.ID, GameResult.GameOverID.GameOver_Timeout)));
	}

	#endregion

	#region Network Timers

	/// <summary>
	/// In a network game, starts sending heartbeats and watching for the other device's; without
	/// one for kHeartbeatTimeout seconds, the game ends as a disconnection.
	/// </summary>
	public void StartHeartbeatTimer()
	{
		if (!NetworkController.IsNetGameConnected)
		{
			return;
		}

		NetworkMessageController.StartHeartbeat();
		_lastHeartbeatTime = Time.time;
		StartCoroutine(CoroutineWatchHeartbeat());
	}

	public void ResetHeartbeat()
	{
		_lastHeartbeatTime = Time.time;
	}

	/// <summary>
	/// A message from the other device: the current player is still acting, their clock starts
	/// again.
	/// </summary>
	public void ResetCurrentTimer()
	{
		if (_currentPlayer != null)
		{
			_currentPlayer.Timer.ResetTimer();
		}
	}

	#endregion

	#region Scene Changes

	public void RestartLevel()
	{
		LevelLoader.Instance.LoadMap(_currentMission.MapScene);
	}

	/// <summary>
	/// Back to the campaign map; a won mission that ends the campaign plays its victory cutscene,
	/// which goes on to the main menu.
	/// </summary>
	public void ReturnToMap()
	{
		CampaignData campaign = GetCampaignData();
		if (campaign != null && campaign.CurrentMissionResult == Mission.Result.Success
			&& CutsceneController.NeedsCutsceneAfterMissionCompletion(campaign.CurrentMissionID))
		{
			LevelLoader.Instance.LoadCutscene();
			return;
		}
		LevelLoader.Instance.LoadCampaign();
	}

	/// <summary>
	/// Leaving a network game in progress tells the other device, which wins it.
	/// </summary>
	public void ReturnToMainMenu()
	{
		if (NetworkController.IsNetGameConnected && !_isGameOver && _currentPhase != null)
		{
			_currentPhase.SendGameOver();
		}

		LevelLoader.Instance.LoadMainMenu();
	}

	/// <summary>
	/// Ends the tutorial as won and goes on to the campaign map.
	/// </summary>
	public void TutorialCompleted()
	{
		_isGameOver = true;
		_currentMission.TriggerRewards();
		RecordCampaignResult(true);
		LevelLoader.Instance.LoadCampaignAfterTutorial();
	}

	#endregion

	#region Private Methods

	private IEnumerator CoroutineStartGame()
	{
		// Lets every object of the scene start first (the board hooks the turn events then).
		yield return null;

		AIBaseLogic.InitializeAI();
		HexBoard.InitializeBoard();

		PlayerController player0 = GetPlayerForID(0);
		PlayerController player1 = GetPlayerForID(1);
		yield return StartCoroutine(_currentMission.InitializeMission(player0, player1, HexBoard.Instance));
		if (!_currentMission.IsInitialized)
		{
			DebugBehaviour.LogError("Unable to start mission " + _currentMission.MissionID);
			yield break;
		}

		_localPlayer = FindLocalPlayer();

		CampaignData campaign = GetCampaignData();
		if (campaign != null && !LocalPlayer.IsAI)
		{
			yield return StartCoroutine(CoroutineAddCampaignArmy(campaign, LocalPlayer));
		}

		if (UnitManager.UnitMats != null)
		{
			foreach (PlayerController player in _players)
			{
				yield return StartCoroutine(UnitManager.UnitMats.CoroutineInitializeMaterials(GetUnitTypesForPlayer(player), player.Data.ID, player.Data.Color));
			}
		}

		LoadPlayerAreas();
		if (NetworkController.IsNetGameConnected)
		{
			GameUIManager.Instance.TimerArea.Initialize(LocalPlayer, GetEnemyToPlayer(LocalPlayer));
		}

		DebugBehaviour.Log("Starting mission " + _currentMission.MissionID + ", local player " + LocalPlayer);
		PlayerTurnBegin(_currentPlayer);
		TransitionToPhase<PhaseDeployment>();
	}

	/// <summary>
	/// The campaign army joins what the mission lets the local player deploy; the unit types new
	/// to the army get their preview units.
	/// </summary>
	private IEnumerator CoroutineAddCampaignArmy(CampaignData campaign, PlayerController player)
	{
		HashSet<UnitData.UnitType> cachedTypes = new HashSet<UnitData.UnitType>(player.DeployableUnits.Select(armyUnit => armyUnit.Type));
		campaign.InitializePlayerArmy(player);

		List<UnitData.UnitType> newTypes = player.DeployableUnits.Select(armyUnit => armyUnit.Type).Where(type => !cachedTypes.Contains(type)).ToList();
		yield return StartCoroutine(UnitManager.CoroutineCacheTempUnits(newTypes, player));
	}

	private PlayerController FindLocalPlayer()
	{
		CustomMission customMission = _currentMission as CustomMission;
		if (NetworkController.IsNetGameConnected && customMission != null)
		{
			return GetPlayerForID(customMission.GetPlayerIdFromNetId(NetworkController.PlayerId));
		}

		PlayerController human = _players.FirstOrDefault(player => !player.IsAI);
		return human ?? _players[0];
	}

	/// <summary>
	/// The unit types whose materials the player needs: its army's and its units' on the board.
	/// </summary>
	private static HashSet<UnitData.UnitType> GetUnitTypesForPlayer(PlayerController player)
	{
		HashSet<UnitData.UnitType> types = new HashSet<UnitData.UnitType>(player.DeployableUnits.Select(armyUnit => armyUnit.Type));
		int playerID = player.Data.ID;
		HashSet<UnitController> units = UnitManager.FindUnits(unit => unit.UnitData.PlayerID == playerID);
		if (units != null)
		{
			types.UnionWith(units.Select(unit => unit.UnitData.UnitID));
		}
		return types;
	}

	private IEnumerator CoroutineWatchHeartbeat()
	{
		while (!_isGameOver)
		{
			if (Time.time - _lastHeartbeatTime > kHeartbeatTimeout)
			{
				DebugBehaviour.LogWarning("No heartbeat from the other player for " + kHeartbeatTimeout + " seconds");
				yield return StartCoroutine(CoroutineEndGame(new GameResult(LocalPlayer.Data.ID, GameResult.GameOverID.GameOver_Opponent_Disconnected)));
				yield break;
			}
			yield return null;
		}
	}

	/// <summary>
	/// In a campaign, the mission's outcome is saved for the campaign map; a won mission counts
	/// as completed.
	/// </summary>
	private void RecordCampaignResult(bool isSuccess)
	{
		CampaignData campaign = GetCampaignData();
		if (campaign == null)
		{
			return;
		}

		if (isSuccess)
		{
			campaign.AddCompletedMission(_currentMission.MissionID);
		}
		campaign.CurrentMissionID = _currentMission.MissionID;
		campaign.CurrentMissionResult = isSuccess ? Mission.Result.Success : Mission.Result.Failure;
		campaign.Save();
	}

	private void UpdateScoreboard(GameUIPlayerArea area)
	{
		if (area.Model == null)
		{
			return;
		}

		WinConditionBase winCondition = _currentMission.GetWinConditionForPlayerID(area.Model.Data.ID);
		if (winCondition == null)
		{
			return;
		}

		area.Scoreboard.Initialize(winCondition);
		area.Scoreboard.SetScore(area.Model.Data.Score);
	}

	private PlayerController CreatePlayer(int playerID)
	{
		GameObject playerObject = new GameObject("Player" + playerID);
		playerObject.transform.parent = transform;
		return playerObject.AddComponent<PlayerController>();
	}

	private static CampaignData GetCampaignData()
	{
		PersistentGameObject persistent = PersistentGameObject.Instance;
		return persistent != null ? persistent.GetComponent<CampaignData>() : null;
	}

	#endregion
}

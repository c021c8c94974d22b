/*
 * Base Unity lobby component for a two-player skirmish setup that runs in four modes: local AI,
 * pass-and-play, LAN host and LAN join. UI events from the lobby panel become TNet remote calls
 * ("Net..." RFC methods), and every client, including the sender, applies the shared state there:
 * map index, gold, ready flags, factions, unlocks and expansion status. When the start rules are
 * met, the host broadcasts NetLoadLevel with a random seed; each side then builds the mission XML,
 * saves settings, raises StartingGame and loads the map scene. Leaving runs as a coroutine on
 * PersistentGameObject: disconnect, then server cleanup, then the LeavingLobby event. Subclasses
 * supply the disconnect step and may override the hooks.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Xml.Linq;
using TNet;

/// <summary>
/// Holds both lobby players as _playerUser (this client) and _playerEnemy (the opponent, the CPU or
/// the pass-and-play second player), and matches them to RFC senders by LobbyPlayer.Id.
/// </summary>
public abstract class NetworkLobbyControllerBase : TNBehaviour
{
	#region Modes

	public enum NetworkLobbyType
	{
		AI,
		Join,
		Host,
		PassAndPlay
	}

	/// <summary>
	/// Static, so every lobby instance reads the same mode; most branches below key off it rather
	/// than off instance state.
	/// </summary>
	public static NetworkLobbyType LobbyType = NetworkLobbyType.AI;

	#endregion

	public delegate void LeavingLobbyDelegate(NetworkLobbyControllerBase lobbyLeaving, MainMenuController.TitleScreenMenu panelToReturnTo);
	public event LeavingLobbyDelegate LeavingLobby;

	public delegate void GameStartingDelegate(NetworkLobbyControllerBase lobbyStartingGame, MainMenuController.TitleScreenMenu panelToReturnTo);
	public event GameStartingDelegate StartingGame;

	public const string kKeyPlayerName = "Skirmish_PlayerName";
	public const string kDefaultName = "Player";

	/// <summary>
	/// Gold bounds used by SetNewGoldValue; the default is applied by ResetLobby.
	/// </summary>
	protected const int kMinGold = 24;
	protected const int kMaxGold = 60;
	protected const int kDefaultGold = 50;

	protected const string kKeyPlayerFaction = "Skirmish_PlayerFaction";
	protected const string kKeyAIFaction = "Skirmish_AIFaction";
	protected const string kKeyPassAndPlayOpponent = "Skirmish_PassAndPlayOpponentName";

	protected const string kKeyGoldValue = "Skirmish_Gold";
	protected const string kKeyLastPlayedMap = "Skirmish_LastMapIndex";

	#region Fields

	[SerializeField] protected GameUILobby LobbyUI;

	protected bool _isExpansion1Unlocked;
	protected int _curMapIndex;
	protected int _curLobbyGold;
	protected string _curMapSceneName;

	/// <summary>
	/// Re-entry guard: LeaveLobby and OnNetworkDisconnect both check it, so the leave sequence
	/// starts at most once until ResetLobby clears it.
	/// </summary>
	protected bool _isLeaving;

	protected LobbyPlayer _playerEnemy;
	protected LobbyPlayer _playerUser;

	/// <summary>
	/// Handle of the running CoroutineChangeGold; kept so StopChangeGoldCoroutine can stop that
	/// exact instance.
	/// </summary>
	private IEnumerator _goldValueChangeCoroutine;

	#endregion

	#region Minitours

	/// <summary>
	/// Ten skirmish missions. _curMapIndex indexes this array, and only the index travels over the
	/// network, so both clients must hold the same order.
	/// </summary>
	protected readonly Mission.TypeID[] _customGameMissions = new Mission.TypeID[]
	{
		Mission.TypeID.Skirmish1, Mission.TypeID.Skirmish2, Mission.TypeID.Skirmish3,
		Mission.TypeID.Skirmish4, Mission.TypeID.Skirmish5, Mission.TypeID.Skirmish6,
		Mission.TypeID.Skirmish7, Mission.TypeID.Skirmish8, Mission.TypeID.Skirmish9,
		Mission.TypeID.Skirmish10
	};

	#endregion

	/// <summary>
	/// Joins the given name, the list-item delimiter and the raw version into one advertised game
	/// name, e.g. name + delimiter + version.
	/// </summary>
	public static string GenerateLobbyName(string lobbyName)
	{
		return lobbyName + NetworkLobbyListItem.kNetLobbyDelim + Version.RawVersion;
	}

	#region LifeCycle

	/// <summary>
	/// Resets state before registering UI handlers, so handlers never see stale players or a stale
	/// map index.
	/// </summary>
	public virtual void Initialize()
	{
		NetworkController.ScreenTimeout = -1;
		ResetLobby();
		Register();
		StartCoroutine(AudioController.Instance.CoroutinePlayStinger("Track3_v2.1"));
	}

	void OnApplicationPause(bool isPaused)
	{
		// Only networked modes react, and only on resume (isPaused false): the client leaves the
		// lobby rather than trying to carry on with the session.
		if (LobbyType != NetworkLobbyType.AI && LobbyType != NetworkLobbyType.PassAndPlay && !isPaused)
		{
			LeaveLobby();
		}
	}

	protected virtual void OnDestroy()
	{
		if(LobbyUI.TexMap != null)
		{
			UITextureResourceWrapper.ResourceWrapperUnload(LobbyUI.TexMap);
		}

		UnregisterSlot(LobbyUI.PlayerSlotUser);
		UnregisterSlot(LobbyUI.PlayerSlotEnemy);
	}

	/// <summary>
	/// Unregisters first so repeated calls never subscribe a handler twice, which would otherwise
	/// double map steps or ready toggles.
	/// </summary>
	protected void Register()
	{
		Unregister();

		if (LobbyUI != null)
		{
			LobbyUI.MapNext += OnMapNext;
			LobbyUI.MapPrev += OnMapPrev;
			LobbyUI.GoldDown += OnGoldDown;
			LobbyUI.GoldUp += OnGoldUp;
			LobbyUI.GoldReleased += OnGoldReleased;
			LobbyUI.StartGame += OnStart;
			LobbyUI.Back += OnBack;
		}
	}

	protected void Unregister()
	{
		if (LobbyUI != null)
		{
			LobbyUI.MapNext -= OnMapNext;
			LobbyUI.MapPrev -= OnMapPrev;
			LobbyUI.GoldDown -= OnGoldDown;
			LobbyUI.GoldUp -= OnGoldUp;
			LobbyUI.GoldReleased -= OnGoldReleased;
			LobbyUI.StartGame -= OnStart;
			LobbyUI.Back -= OnBack;
		}

		UnregisterSlot(LobbyUI.PlayerSlotUser);
		UnregisterSlot(LobbyUI.PlayerSlotEnemy);
	}

	/// <summary>
	/// Returns every field to its start value (map 0, default gold, no players, not leaving) and
	/// detaches the slot name and faction handlers; the handlers are attached again by
	/// RegisterSlot.
	/// </summary>
	protected void ResetLobby()
	{
		_isExpansion1Unlocked = false;
		_curMapIndex = 0;
		_curLobbyGold = kDefaultGold;
		_curMapSceneName = null;
		_isLeaving = false;

		_playerEnemy = null;
		_playerUser = null;

		if (LobbyUI != null)
		{
			LobbyUI.Reset();

			UnregisterSlot(LobbyUI.PlayerSlotUser);
			UnregisterSlot(LobbyUI.PlayerSlotEnemy);
		}
	}

	#endregion

	#region Utils

	#region Accessors

	protected void SetExpansion1(bool isUnlocked)
	{
		// The result is true if the local DLC is owned or the flag passed in is set, so a remote
		// "false" never clears a locally owned unlock.
		_isExpansion1Unlocked = IAPController.UnlockedDLC1 || isUnlocked;
	}

	protected int GetMaxMapIndex()
	{
		// Unlocked gives the last index of the ten-entry array (9); otherwise only indices 0 to 4
		// can be chosen.
		return _isExpansion1Unlocked ? _customGameMissions.Length - 1 : 4;
	}

	protected int ClampMapIndex(int index)
	{
		// Only caps from above, e.g. 7 becomes 4 while the expansion is locked.
		return Mathf.Min(index, GetMaxMapIndex());
	}

	protected bool IsHosting()
	{
		return LobbyType == NetworkLobbyType.Host;
	}

	#endregion
	#region UI Callbacks

	/// <summary>
	/// Toggles this player's ready flag by broadcasting the inverted value to all, this client
	/// included; the state itself changes only when the RFC arrives.
	/// </summary>
	private void OnStart()
	{
		if (IsCurrentMapLocked())
			return;

		LobbyUI.TexStartButton.gameObject.SetActive(false);

		AudioController.Play(SoundHookID.UI_Button);

		tno.Send("NetPlayerReadyChange", Target.All, !_playerUser.IsReady, _playerUser.Id);
	}

	private void OnBack()
	{
		AudioController.Play(SoundHookID.UI_Button);

		// Back first cancels a pending ready and shows the start button again; only a second Back,
		// when not ready, leaves the lobby.
		if (_playerUser.IsReady)
		{
			tno.Send("NetPlayerReadyChange", Target.All, !_playerUser.IsReady, _playerUser.Id);
			LobbyUI.TexStartButton.gameObject.SetActive(true);
		}
		else
		{
			LeaveLobby();
		}
	}

	private void OnMapNext()
	{
		// Wraps around: with the expansion locked, Next from 4 goes to 0.
		_curMapIndex++;
		if (_curMapIndex > GetMaxMapIndex())
			_curMapIndex = 0;

		AudioController.Play(SoundHookID.UI_PaperSlideOut);

		tno.Send("NetMapIndexChanged", Target.All, _curMapIndex);
	}

	private void OnMapPrev()
	{
		DebugBehaviour.Log("NetworkLobbyControllerBase.OnMapPrev()");
		_curMapIndex--;
		// Wraps the other way: Prev from 0 goes to GetMaxMapIndex (4 or 9).
		if (_curMapIndex < 0)
			_curMapIndex = GetMaxMapIndex();

		AudioController.Play(SoundHookID.UI_PaperSlideOut);

		tno.Send("NetMapIndexChanged", Target.All, _curMapIndex);
	}

	private void OnGoldUp()
	{
		DebugBehaviour.Log("NetworkLobbyControllerBase.OnGoldUp()");
		// Stops any earlier repeat so that only one gold coroutine runs at a time; OnGoldReleased
		// stops this one.
		StopChangeGoldCoroutine();

		_goldValueChangeCoroutine = CoroutineChangeGold(1);
		StartCoroutine(_goldValueChangeCoroutine);



		AudioController.Play(SoundHookID.UI_GoldChange);
	}

	private void OnGoldDown()
	{
		DebugBehaviour.Log("NetworkLobbyControllerBase.OnGoldDown()");
		StopChangeGoldCoroutine();

		// Same as OnGoldUp with a step of -1.
		_goldValueChangeCoroutine = CoroutineChangeGold(-1);
		StartCoroutine(_goldValueChangeCoroutine);


		AudioController.Play(SoundHookID.UI_GoldChange);
	}

	private void OnGoldReleased()
	{
		StopChangeGoldCoroutine();
	}

	#endregion

	/// <summary>
	/// Fills the map labels from the mission data and loads the preview texture from the "Maps/"
	/// resource path named after the mission ID; OnDestroy unloads that texture.
	/// </summary>
	protected virtual void ChangeMap(Mission.TypeID missionID)
	{
		LobbyUI.LblMapName.text = Mission.GetMissionLocation(missionID);
		LobbyUI.LblMapMode.text = Mission.GetMissionTitle(missionID);
		LobbyUI.LblMapGoal.text = Mission.GetMissionGoal(missionID);

		UITextureResourceWrapper.ResourceWrapperLoad(LobbyUI.TexMap, "Maps/" + missionID);
	}

	protected void SetGoldChangeable(bool isChangeable)
	{
		LobbyUI.ButtonGoldDown.gameObject.SetActive(isChangeable);
		LobbyUI.ButtonGoldUp.gameObject.SetActive(isChangeable);
	}
	protected void SetMapChangeable(bool isChangeable)
	{
		LobbyUI.ButtonMapNext.gameObject.SetActive(isChangeable);
		LobbyUI.ButtonMapPrev.gameObject.SetActive(isChangeable);
	}

	/// <summary>
	/// Locks name and faction editing while this player is ready and unlocks them again when ready
	/// is withdrawn.
	/// </summary>
	protected virtual void ChangeLocalPlayerState(bool isReady)
	{
		LobbyUI.PlayerSlotUser.SetPlayerReady(_playerUser.IsReady);
		LobbyUI.PlayerSlotUser.SetNameEditable(!isReady);
		LobbyUI.PlayerSlotUser.SetFactionChangeable(!isReady);
	}

	/// <summary>
	/// Writes faction, network id, standard deployment units for the faction and unlocks, name and
	/// controller type into one Player element. AI players are also given Hard difficulty.
	/// </summary>
	protected void AddPlayerXml(XElement playerElement, LobbyPlayer player)
	{
		Mission.XElementAddPlayerFaction(playerElement, player.Faction);
		Mission.XElementAddPlayerNetID(playerElement, player.Id);
		Mission.XElementAddAllStandardDeploymentUnitsForFaction(playerElement, player.Faction, player.Unlocks);
		Mission.XElementAddPlayerName(playerElement, player.PlayerName);

		Mission.XElementAddPlayerControllerType(playerElement, player.IsAI ? "AI" : "Human");
		if (player.IsAI)
		{
			Mission.XElementAddDifficulty(playerElement, AIBaseLogic.AIDifficulty.Hard);
		}
	}

	protected virtual void EndLobbyLink()
	{
		//Tell the matchmaking server that this game is no longer looking for players. 
		if (TNServerInstance.game != null)
			TNServerInstance.game.lobbyLink.Stop();
	}

	#endregion

	#region Virtual

	protected virtual LobbyPlayer[] GetDefaultLobbyPlayers()
	{
		// Two empty seats; CreateNetMission fills index 0 and 1.
		return new LobbyPlayer[2];
	}

	protected virtual void ChangePlayerFaction(MenuUILobbySlot player, Faction newFaction)
	{
		// Faction changes go through the RFC so both clients update the slot from the same
		// message.
		tno.Send("NetPlayerChangedFaction", Target.All, player.Model.Id, newFaction);
	}

	protected virtual void ChangePlayerName(MenuUILobbySlot slotChanged, string newName)
	{
		if (slotChanged == null || slotChanged.Model == null) return;
		DebugBehaviour.Log("PlayerSlotNameChanged: " + newName);

		// Only the local user's name feeds NetworkController; when hosting, the advertised game
		// name is rebuilt from it as well.
		if (slotChanged == LobbyUI.PlayerSlotEnemy)
		{
			LobbyUI.PlayerSlotEnemy.Model.PlayerName = newName;
		}
		else if (slotChanged == LobbyUI.PlayerSlotUser)
		{
			LobbyUI.PlayerSlotUser.Model.PlayerName = newName;
			NetworkController.PlayerName = newName;
			if (IsHosting())
			{
				NetworkController.GameName = GenerateLobbyName(newName);
			}
		}
	}

	/// <summary>
	/// Only the host owns a server. After Stop it polls once per frame until the server reports
	/// inactive, so callers that yield on this coroutine resume only after shutdown.
	/// </summary>
	protected virtual IEnumerator CoroutinePerformServerCleanup()
	{
		if (IsHosting())
		{
			if (TNServerInstance.isActive)
			{
				DebugBehaviour.Log("CoroutinePerformServerCleanup - Stopping Server");
				TNServerInstance.Stop();
			}

			while (TNServerInstance.isActive)
			{
				yield return null;
			}

			DebugBehaviour.Log("CoroutinePerformServerCleanup - Server Stopped");
		}
	}

	/// <summary>
	/// Subclass step that drops the network connection; CoroutineLeaveLobby waits for it before
	/// cleaning up the server.
	/// </summary>
	protected abstract IEnumerator CoroutineDisconnectFromLobby(bool isHosting);

	#endregion

	#region Network Set Up

	/// <summary>
	/// Broadcasts the current gold and map index; called from NetPlayerJoining, which the joiner
	/// triggers from InitializeJoinUI.
	/// </summary>
	protected void SyncLobby()
	{
		//set the current gold value

		tno.Send("NetUpdateGold", Target.All, _curLobbyGold);

		//set the current map state
		tno.Send("NetMapIndexChanged", Target.All, _curMapIndex);
	}

	/// <summary>
	/// Builds the custom mission XML from the mission asset for the current map index, records the
	/// scene name, and stores both in PersistentGameObject for the level load.
	/// </summary>
	private void CreateNetMission()
	{
		AudioController.Play(SoundHookID.UI_LaunchMission);
		StopChangeGoldCoroutine();
		Mission.TypeID missionID = _customGameMissions[_curMapIndex];
		XElement startingXml = FENVIBEXTools.GetXElementFromAsset("Data/Missions/" + missionID);

		if (startingXml == null)
		{
			ConsoleNGUI.Log("NetworkLobbyController - Unable to find starting xml for mission: " + missionID);
			return;
		}

		//Get the current map from the mission element
		XElement mapElement = startingXml.Element("Map");
		// If the XML has no Map element, _curMapSceneName keeps its earlier value, which is null
		// after ResetLobby.
		if (mapElement != null)
		{
			_curMapSceneName = mapElement.Value;
		}

		LobbyPlayer[] players = GetDefaultLobbyPlayers();

		// Coin flip for seating. When it is true, the host's player gets seat 0; otherwise the
		// joiner does. Each client maps user and enemy through IsHosting, so when both get the
		// same bool they agree on who sits where.
		if(FENVIBEXRandom.RandomBool())
		{
			players[0] = IsHosting() ? _playerUser : _playerEnemy;
			players[1] = IsHosting() ? _playerEnemy : _playerUser;
		}
		else
		{
			players[0] = IsHosting() ? _playerEnemy : _playerUser;
			players[1] = IsHosting() ? _playerUser : _playerEnemy;
		}

		if (LobbyType == NetworkLobbyType.PassAndPlay)
		{
			// Both pass-and-play seats use the local unlock set.
			_playerEnemy.Unlocks = _playerUser.Unlocks;
			Mission.XElementAddPassAndPlay(startingXml, true);
		}


		DebugBehaviour.Log(string.Format("OurUnlocks: {0} - EnemyUnlocks: {1}", _playerUser.Unlocks, _playerEnemy.Unlocks));

		// When both pick the same faction, the player in the non-"0" element gets the faction's
		// alternate colour so the armies can be told apart.
		bool isSameFaction = _playerUser.Faction == _playerEnemy.Faction;

		foreach (XElement playerElement in startingXml.Elements(kDefaultName))
		{
			if (playerElement.Attribute("id").Value == "0")
			{
				AddPlayerXml(playerElement, players[0]);
			}
			else
			{
				AddPlayerXml(playerElement, players[1]);
				if(isSameFaction)
				{
					Mission.XElementAddPlayerColor(playerElement, PlayerData.GetAltColor(_playerUser.Faction));
				}
			}

			// Lobby gold becomes every player's deployment limit.
			Mission.XElementAddPlayerDeploymentLimit(playerElement, _curLobbyGold);
		}

		ConsoleNGUI.Log("Starting Game With XML: " + startingXml);

		PersistentGameObject.Instance.ActiveMission = missionID;
		PersistentGameObject.Instance.CustomMissionXML = startingXml;
	}

	#endregion

	#region Save / Load Settings

	private void SaveSettings()
	{
		if (_playerUser == null) return;
		// The player name is not written while matchmaking reports in progress; faction is always
		// saved.
		if (!MatchmakingServiceFactory.Instance.InProgress())
			PlayerPrefs.SetString(kKeyPlayerName, _playerUser.PlayerName);
		PlayerPrefs.SetInt(kKeyPlayerFaction, (int)_playerUser.Faction);

		//Can't save some things if you're joining a network game
		if (LobbyType != NetworkLobbyType.Join)
		{
			PlayerPrefs.SetInt(kKeyGoldValue, _curLobbyGold);
			PlayerPrefs.SetInt(kKeyLastPlayedMap, _curMapIndex);
		}

		// The AI faction key is written only in AI mode, but InitializePassAndPlayUI also reads it
		// for the second player's faction.
		if (LobbyType == NetworkLobbyType.AI && _playerEnemy != null)
		{
			PlayerPrefs.SetInt(kKeyAIFaction, (int)_playerEnemy.Faction);
		}

		if (LobbyType == NetworkLobbyType.PassAndPlay && _playerEnemy != null)
		{
			PlayerPrefs.SetString(kKeyPassAndPlayOpponent, _playerEnemy.PlayerName);
		}

		PlayerPrefs.Save();
	}

	#endregion

	#region Network Lobby Init


	protected virtual void InitializeHostUI()
	{
		// Advertises the lobby under the host's name, then puts in a placeholder enemy (id -1, no
		// name) and clears the enemy slot until someone joins.
		NetworkController.GameName = GenerateLobbyName(_playerUser.PlayerName);

		_playerEnemy = new LobbyPlayer(-1, null, false, Faction.Uthuk);
		EnemyLeft();

		SetGoldChangeable(true);
		SetMapChangeable(true);
		// Applies the map locally at once, because no RFC has arrived yet.
		NetMapIndexChanged(_curMapIndex);
	}

	protected virtual void InitializeJoinUI()
	{
		// Map and gold belong to the host, so the joiner's buttons are hidden.
		SetGoldChangeable(false);
		SetMapChangeable(false);
		LobbyUI.TexStartButton.gameObject.SetActive(true);

		DebugBehaviour.Log("Sending PlayerJoining");
		// The host answers with NetPlayerJoining, sending back its faction and a SyncLobby of gold
		// and map. The unlocks and expansion messages below also get one reply each from the host
		// only, so the exchange stops after one round.
		tno.Send("NetPlayerJoining", Target.Others);

		DebugBehaviour.Log("Sending remembered faction: " + _playerUser.Faction);
		tno.Send("NetPlayerChangedFaction", Target.All, _playerUser.Id, _playerUser.Faction);

		DebugBehaviour.Log("Sending unlocks: " + _playerUser.Unlocks);
		tno.Send("NetPlayerUnlocks", Target.Others, _playerUser.Unlocks.UnlockFlags);

		DebugBehaviour.Log("Sending Expansion Status: " + _isExpansion1Unlocked);
		tno.Send("NetExpansion1Status", Target.Others, _isExpansion1Unlocked);
	}

	protected void InitializeAIUI()
	{
		// The CPU starts ready, so one ready press from the user satisfies the both-ready launch
		// rule in NetPlayerReadyChange.
		Faction faction = (Faction)PlayerPrefs.GetInt(kKeyAIFaction, (int)Faction.Uthuk);
		_playerEnemy = new LobbyPlayer(-1, "CPU", true, faction);
		_playerEnemy.IsReady = true;

		LobbyUI.PlayerSlotEnemy.LoadSlot(_playerEnemy);
		LobbyUI.PlayerSlotEnemy.SetFactionChangeable(true);

		RegisterSlot(LobbyUI.PlayerSlotEnemy);

		//Both players will be controlled by the CPU and not over the network
		SetGoldChangeable(true);
		SetMapChangeable(true);
		NetMapIndexChanged(_curMapIndex);
	}

	/// <summary>
	/// AI and pass-and-play return to the Multiplayer menu; host and join return to the LAN lobby.
	/// </summary>
	protected virtual MainMenuController.TitleScreenMenu GetTitleScreenToReturnTo()
	{
		return LobbyType == NetworkLobbyType.AI || LobbyType == NetworkLobbyType.PassAndPlay
			? MainMenuController.TitleScreenMenu.Multiplayer
			: MainMenuController.TitleScreenMenu.LANLobby;
	}

	protected void InitializePassAndPlayUI()
	{
		// Falls back to "Player 2" when no opponent name was saved or it is empty.
		string opponentName = PlayerPrefs.GetString(kKeyPassAndPlayOpponent);
		if (string.IsNullOrEmpty(opponentName))
		{
			opponentName = "Player 2";
		}
		Faction faction = (Faction)PlayerPrefs.GetInt(kKeyAIFaction, (int)Faction.Uthuk);
		_playerEnemy = new LobbyPlayer(-1, opponentName, false, faction, _playerUser.Unlocks);

		LobbyUI.PlayerSlotEnemy.LoadSlot(_playerEnemy);
		LobbyUI.PlayerSlotEnemy.SetFactionChangeable(true);
		LobbyUI.PlayerSlotEnemy.SetNameEditable(true);

		RegisterSlot(LobbyUI.PlayerSlotEnemy);

		//Both players will be controlled by the CPU and not over the network
		SetGoldChangeable(true);
		SetMapChangeable(true);
		NetMapIndexChanged(_curMapIndex);
	}

	#endregion

	#region Lobby Management

	/// <summary>
	/// Clears the local ready state, empties the enemy slot, hides start, and drops back to local
	/// DLC ownership, since the remote expansion flag no longer applies.
	/// </summary>
	protected void EnemyLeft()
	{
		_playerUser.IsReady = false;
		LobbyUI.PlayerSlotUser.SetPlayerReady(false);

		LobbyUI.PlayerSlotEnemy.LoadSlot(null);

		LobbyUI.TexStartButton.gameObject.SetActive(false);

		SetExpansion1(false);
	}

	/// <summary>
	/// Unregisters first so the same slot never holds duplicate name or faction handlers.
	/// </summary>
	protected void RegisterSlot(MenuUILobbySlot slot)
	{
		if (slot == null) return;

		UnregisterSlot(slot);

		slot.SlotNameChanged += OnSlotPlayerNameChanged;
		slot.SlotFactionClicked += OnSlotFactionChanged;
	}

	private void UnregisterSlot(MenuUILobbySlot slot)
	{
		if (slot == null) return;

		slot.SlotNameChanged -= OnSlotPlayerNameChanged;
		slot.SlotFactionClicked -= OnSlotFactionChanged;
	}

	private void OnSlotPlayerNameChanged(MenuUILobbySlot slotChanged, string newName)
	{
		ChangePlayerName(slotChanged, newName);
	}

	private void OnSlotFactionChanged(MenuUILobbySlot changedPlayer)
	{
		DebugBehaviour.Log("NetworkLobbyControllerBase.OnSlotFactionChanged()");
		// Two-way toggle: Daqan becomes Uthuk, and any other faction becomes Daqan.
		Faction newFaction = changedPlayer.Model.Faction == Faction.Daqan ? Faction.Uthuk : Faction.Daqan;

		ChangePlayerFaction(changedPlayer, newFaction);
	}

	#endregion

	#region Lobby Leaving

	protected void LeaveLobby()
	{
		if (_isLeaving)
		{
			return;
		}

		_isLeaving = true;

		StopChangeGoldCoroutine();

		Unregister();
		SaveSettings();
		MatchmakingServiceFactory.Instance.enableInvitation();
		// Runs on PersistentGameObject so the sequence is not tied to this component's coroutines.
		// Handlers are detached and settings saved before it starts.
		PersistentGameObject.Instance.StartCoroutine(CoroutineLeaveLobby());
	}

	private IEnumerator CoroutineLeaveLobby()
	{
		//Cover the screen
		TransitionController.Instance.ShowTransition(TransitionController.TransitionType.Black, 0.5f);

		//Wait a good long time to make sure other people get the disconnect message that occurs in this function
		//If you're host, make sure you disconnect as the last thing you do.
		yield return PersistentGameObject.Instance.StartCoroutine(CoroutineDisconnectFromLobby(IsHosting()));

		// Extra 0.6 s pause after disconnecting and before the server is stopped.
		yield return new WaitForSeconds(0.6f);

		yield return PersistentGameObject.Instance.StartCoroutine(CoroutinePerformServerCleanup());

		AudioController.StopMusic();

		// The listener gets the menu to return to from GetTitleScreenToReturnTo, then the black
		// transition fades out.
		if (LeavingLobby != null)
		{
			LeavingLobby(this, GetTitleScreenToReturnTo());
		}

		TransitionController.Instance.HideTransition(0.5f);
	}

	#endregion

	#region Updates

	private bool IsCurrentMapLocked()
	{
		// Expansion maps stay blocked until this lobby's expansion flag is set; OnStart checks
		// this before any ready toggle.
		return !_isExpansion1Unlocked && Mission.IsExpansion1Skirmish(_customGameMissions[_curMapIndex]);
	}

	protected virtual void SerializeChannelData()
	{ }

	/// <summary>
	/// Clamps to 24 to 60 (e.g. 59 + 1 gives 60, and 60 + 1 stays 60), applies the value locally,
	/// and forwards it to others only when hosting.
	/// </summary>
	protected virtual int SetNewGoldValue(int newGoldValue)
	{
		int newSendValue = Mathf.Max(newGoldValue, kMinGold);
		newSendValue = Mathf.Min(newSendValue, kMaxGold);

		//Note: No sync with AI or pass and play games
		NetUpdateGold(newSendValue);

		if (IsHosting())
		{
			tno.Send("NetUpdateGold", Target.Others, newSendValue);
		}

		return newSendValue;
	}

	/// <summary>
	/// Press-and-hold repeat: after one frame it steps once, pauses 0.25 s, then steps every 0.2 s
	/// or more for one second, then every 0.05 s or more. It loops until StopChangeGoldCoroutine is
	/// called.
	/// </summary>
	private IEnumerator CoroutineChangeGold(int mod)
	{
		yield return null;

		int newSendValue = SetNewGoldValue(_curLobbyGold + mod);

		yield return new WaitForSeconds(0.25f);

		float slowIncrementStart = Time.time;
		float lastIncrementTime = Time.time;


		while (Time.time - slowIncrementStart < 1.0f)
		{
			if ((Time.time - lastIncrementTime) > 0.2f)
			{
				lastIncrementTime = Time.time;
				newSendValue = SetNewGoldValue(_curLobbyGold + mod);
			}

			yield return null;
		}

		while (true)
		{
			if ((Time.time - lastIncrementTime) > 0.05f)
			{
				lastIncrementTime = Time.time;
				newSendValue = SetNewGoldValue(_curLobbyGold + mod);
			}

			yield return null;
		}
	}

	private void StopChangeGoldCoroutine()
	{
		if (_goldValueChangeCoroutine == null) return;

		StopCoroutine(_goldValueChangeCoroutine);
		_goldValueChangeCoroutine = null;
	}

	#endregion

	#region RFC

	[RFC]
	protected void NetPlayerJoining()
	{
		//Send your faction selection
		tno.Send("NetPlayerChangedFaction", Target.All, _playerUser.Id, _playerUser.Faction);
		SyncLobby();
	}

	[RFC]
	protected void NetUpdateGold(int gold)
	{
		_curLobbyGold = gold;
		LobbyUI.LblGold.text = _curLobbyGold.ToString();
	}

	[RFC]
	protected void NetMapIndexChanged(int mapIndex)
	{
		// Rejects indices outside the ten-entry array, so a bad network value never indexes the
		// mission list.
		if (mapIndex < 0 || mapIndex >= _customGameMissions.Length)
		{
			DebugBehaviour.LogWarning("NetMapIndexChanged - Ignoring map index out of range: " + mapIndex);
			return;
		}

		_curMapIndex = mapIndex;

		Mission.TypeID id = _customGameMissions[_curMapIndex];
		ChangeMap(id);
	}

	[RFC]
	protected void NetPlayerReadyChange(bool isReady, int tnetPlayerID)
	{
		// The sender's id decides which player is updated. Any id other than the local user's is
		// treated as the enemy.
		if (_playerUser.Id == tnetPlayerID)
		{
			_playerUser.IsReady = isReady;

			ChangeLocalPlayerState(isReady);
		}
		else
		{
			if (isReady)
				AudioController.Play(SoundHookID.Ability_Advance);

			_playerEnemy.IsReady = isReady;
			LobbyUI.PlayerSlotEnemy.SetPlayerReady(_playerEnemy.IsReady);
		}

		//Only the host player gets to start the game.
		if (IsHosting() || LobbyType == NetworkLobbyType.AI || LobbyType == NetworkLobbyType.PassAndPlay)
		{
			// Gold and map can be changed only while nobody is ready.
			bool isAnyReady = _playerUser.IsReady || _playerEnemy.IsReady;
			SetGoldChangeable(!isAnyReady);
			SetMapChangeable(!isAnyReady);

			//Silly Localization hack so that default names get recorded as "Player"
			if(LobbyType == NetworkLobbyType.AI || LobbyType == NetworkLobbyType.PassAndPlay)
			{
				// Empty name fields are recorded as kDefaultName before launch.
				_playerUser.PlayerName = string.IsNullOrEmpty(LobbyUI.PlayerSlotUser.LblPlayerName.value)
					? kDefaultName
					: LobbyUI.PlayerSlotUser.LblPlayerName.value;
				_playerEnemy.PlayerName = string.IsNullOrEmpty(LobbyUI.PlayerSlotEnemy.LblPlayerName.value)
					? kDefaultName
					: LobbyUI.PlayerSlotEnemy.LblPlayerName.value;
			}

			// Launch needs both players ready, except in pass-and-play, where any ready change
			// that reaches here starts the game. The seed range starts at 1, and Unity's integer
			// Range excludes int.MaxValue.
			if ((_playerUser.IsReady && _playerEnemy.IsReady) || LobbyType == NetworkLobbyType.PassAndPlay)
			{
				tno.Send("NetLoadLevel", Target.All, UnityEngine.Random.Range(1, int.MaxValue));

				EndLobbyLink();
			}
		}
	}

	[RFC]
	protected void NetLoadLevel(int seedValue)
	{
		// The seed is stored before the mission is built. CreateNetMission sets _curMapSceneName,
		// which LoadMap then uses.
		PersistentGameObject.Instance.SeedValue = seedValue;
		CreateNetMission();
		SaveSettings();

		if (StartingGame != null)
		{
			StartingGame(this, GetTitleScreenToReturnTo());
		}

		LevelLoader.Instance.LoadMap(_curMapSceneName);
	}

	[RFC]
	protected void NetPlayerChangedFaction(int networkPlayerID, Faction newFaction)
	{
		DebugBehaviour.Log("Receiving NetworkPlayerID: " + networkPlayerID + " New Faction: " + newFaction);
		// Ids match neither player, e.g. before the enemy is known, are ignored.
		if (_playerEnemy != null && _playerEnemy.Id == networkPlayerID)
		{
			_playerEnemy.Faction = newFaction;
			LobbyUI.PlayerSlotEnemy.SetFaction(newFaction);
		}
		else if(_playerUser != null && _playerUser.Id == networkPlayerID)
		{
			_playerUser.Faction = newFaction;
			LobbyUI.PlayerSlotUser.SetFaction(newFaction);
		}
		
	}

	[RFC]
	protected void NetPlayerUnlocks(GameUnlocks.UnitUnlockFlags unitUnlockFlags)
	{
		//The goal here is to record what unlocks the enemy player has

		GameUnlocks.UnitUnlockPacket unlocks = new GameUnlocks.UnitUnlockPacket(unitUnlockFlags);


		// Unlocks that arrive before both players exist are dropped and logged.
		if (_playerEnemy == null || _playerUser == null)
		{
			ConsoleNGUI.Log("Receiving player unlocks before we've established our opponent...");
			return;
		}

		_playerEnemy.Unlocks = unlocks;


		DebugBehaviour.Log("Receiving unlock msg: " + _playerEnemy.Unlocks);

		if (IsHosting())
		{
			DebugBehaviour.Log("Sending the unlocks to joining player ...");
			tno.Send("NetPlayerUnlocks", Target.Others, _playerUser.Unlocks.UnlockFlags);
		}
	}

	[RFC]
	protected void NetExpansion1Status(bool isExpansion1Unlocked)
	{
		DebugBehaviour.Log("Recieving Expansion1 Unlock message: " + isExpansion1Unlocked);
		// Combines the remote flag with local DLC. The host replies with its combined value, so if
		// either side owns the expansion, both end up unlocked.
		SetExpansion1(isExpansion1Unlocked);


		if (IsHosting())
		{
			DebugBehaviour.Log("Sending OUR expansion status to joining player...");
			tno.Send("NetExpansion1Status", Target.Others, _isExpansion1Unlocked);
		}
	}

	#endregion

	#region TNET

	protected void OnNetworkDisconnect()
	{
		if (!_isLeaving)
			LeaveLobby();
	}


	protected void OnNetworkPlayerJoin(TNet.Player otherPlayer)
	{
		DebugBehaviour.Log("OnNetworkPlayerJoin: " + otherPlayer);
		// A player list of exactly one entry makes the newcomer the enemy, with faction Daqan by
		// default; any other count clears the enemy slot.
		if (NetworkController.Players.Count == 1)
		{
			AudioController.Play(SoundHookID.Effect_Multiplayer_OpponentEnter);
			if (otherPlayer == null)
			{
				DebugBehaviour.LogWarning("Other player is null!!!");
			}
			else
			{
				_playerEnemy = new LobbyPlayer(otherPlayer.id, otherPlayer.name, false, Faction.Daqan);
				LobbyUI.PlayerSlotEnemy.LoadSlot(_playerEnemy);
				LobbyUI.TexStartButton.gameObject.SetActive(true);
			}
		}
		else
		{
			EnemyLeft();
		}
	}

	protected void OnNetworkPlayerRenamed(TNet.Player namePlayer, string previousName)
	{
		DebugBehaviour.Log("NetworkLobbyControllerBase.OnNetworkPlayerRenamed()");
		// Reloads whichever slot matches the renamed id, then calls the SerializeChannelData hook,
		// which does nothing here.
		if (_playerUser != null && _playerUser.Id == namePlayer.id)
		{
			_playerUser.PlayerName = namePlayer.name;
			LobbyUI.PlayerSlotUser.LoadSlot(_playerUser);
		}

		if (_playerEnemy != null && _playerEnemy.Id == namePlayer.id)
		{
			_playerEnemy.PlayerName = namePlayer.name;
			LobbyUI.PlayerSlotEnemy.LoadSlot(_playerEnemy);
		}

		SerializeChannelData();
	}

	#endregion
}


/// <summary>
/// Records how a game ended: which player won, and why, as a GameOverID. A default-constructed
/// value has _initialized false, so its properties report -1 and GameOver_Invalid. Descriptions
/// come from localization keys built from the enum names. A key specific to the mission is tried
/// first, and the generic key for the reason and outcome is the fallback.
/// </summary>
public struct GameResult
{
	public enum GameOverID
	{
		GameOver_Invalid = 0,
		GameOver_Units_Eliminated = 1,
		GameOver_Deathmatch_Gold = 2,
		GameOver_Stronghold_Destroyed = 3,
		GameOver_Buildings_Destroyed = 4,
		GameOver_Hex_Rush = 5,
		GameOver_Farmlands_Offense = 6,
		GameOver_Arcane_Limit_Reached = 7,
		GameOver_Building_Search = 8,
		GameOver_Caravan = 9,
		GameOver_Assassination = 10,
		GameOver_Hold_The_Line = 11,
		GameOver_Protect_The_People = 12,
		GameOver_Escort_Baron = 13,
		GameOver_Round_Limit_Exceeded = 14,
		GameOver_Tie = 15,
		GameOver_Timeout = 16,
		GameOver_Opponent_Left = 17,
		GameOver_Opponent_Disconnected = 18
	}

	public enum ResultType
	{
		Victory,
		Defeat,
		Tie
	}

	private readonly int _winningPlayerID;

	private readonly GameOverID _result;

	private readonly bool _initialized;

	public int WinningPlayerID
	{
		get
		{
			if (!_initialized)
			{
				return -1;
			}
			return _winningPlayerID;
		}
	}

	public GameOverID Result
	{
		get
		{
			if (!_initialized)
			{
				return GameOverID.GameOver_Invalid;
			}
			return _result;
		}
	}

	public bool IsGameOver => _result != GameOverID.GameOver_Invalid;

	public GameResult(int winningPlayerID, GameOverID result)
	{
		_winningPlayerID = winningPlayerID;
		_result = result;
		_initialized = true;
	}

	public string GetMissionResultDescription(ResultType resultTypeSuffix, Mission.TypeID missionID)
	{
		// For GameOver_Caravan and Victory the key is GameOver_Caravan_Victory_ followed by
		// missionID's text. If no such entry exists, GetResultDescription looks up
		// GameOver_Caravan_Victory instead.
		string text = $"{_result}_{resultTypeSuffix}_{missionID}";
		if (Localization.Exists(text))
		{
			return Localization.Get(text);
		}
		return GetResultDescription(resultTypeSuffix);
	}

	public string GetResultDescription(ResultType resultTypeSuffix)
	{
		return Localization.Get($"{_result}_{resultTypeSuffix}");
	}

	public override string ToString()
	{
		return $"[GameResult: WinningPlayerID={WinningPlayerID}, Result={Result}, IsGameOver={IsGameOver}]";
	}
}

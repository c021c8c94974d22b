using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// One player's turn clock in a network game; it sits beside the PlayerController. While running it
/// counts down and reports the seconds left every frame through Tick. When the local player's clock
/// reaches zero, the other device is told and the game ends as a timeout.
/// </summary>
public class NetworkGameTimer : MonoBehaviour
{
	#region Constants

	/// <summary>
	/// Seconds a player has to act before the clock runs out; any message the player sends
	/// starts it again.
	/// </summary>
	public const float kTurnSeconds = 120f;

	#endregion

	#region Fields

	private static readonly List<NetworkGameTimer> _timers = new List<NetworkGameTimer>();

	public event Action<float> Tick;

	private PlayerController _player;
	private float _secondsRemaining = kTurnSeconds;
	private bool _isRunning;

	#endregion

	#region Static Methods

	/// <summary>
	/// Clocks are kept only in network games.
	/// </summary>
	public static bool SupportsTimer()
	{
		return NetworkController.IsNetGameConnected;
	}

	public static NetworkGameTimer GetTimerForPlayer(int playerID)
	{
		foreach (NetworkGameTimer timer in _timers)
		{
			if (timer._player != null && timer._player.Data.ID == playerID)
			{
				return timer;
			}
		}
		return null;
	}

	public static void ResetAllTimers()
	{
		foreach (NetworkGameTimer timer in _timers)
		{
			timer.ResetTimer();
		}
	}

	public static void StopAllTimers()
	{
		foreach (NetworkGameTimer timer in _timers)
		{
			timer.StopTimer();
		}
	}

	#endregion

	#region Unity Methods

	private void Awake()
	{
		_timers.Add(this);
	}

	/// <summary>
	/// The PlayerController that requires this clock is added after it, so it is found here.
	/// </summary>
	private void Start()
	{
		_player = GetComponent<PlayerController>();
	}

	private void OnDestroy()
	{
		_timers.Remove(this);
	}

	private void Update()
	{
		if (!_isRunning)
		{
			return;
		}

		_secondsRemaining = Mathf.Max(0f, _secondsRemaining - Time.deltaTime);
		if (Tick != null)
		{
			Tick(_secondsRemaining);
		}

		if (_secondsRemaining <= 0f)
		{
			_isRunning = false;
			OnTimeRanOut();
		}
	}

	#endregion

	#region Public Methods

	public void StartTimer()
	{
		if (!SupportsTimer())
		{
			return;
		}
		_isRunning = true;
	}

	public void StopTimer()
	{
		_isRunning = false;
	}

	public void ResetTimer()
	{
		_secondsRemaining = kTurnSeconds;
		if (Tick != null)
		{
			Tick(_secondsRemaining);
		}
	}

	#endregion

	#region Private Methods

	/// <summary>
	/// Only the device whose player ran out of time reports it, so the game ends once on both.
	/// </summary>
	private void OnTimeRanOut()
	{
		if (_player == null || !_player.IsLocalPlayer)
		{
			return;
		}

		DebugBehaviour.Log("NetworkGameTimer - player " + _player.Data.ID + " ran out of time");
		StopAllTimers();
		NetworkMessageController.SendMessage(new NetMessageTimeout(_player.Data.ID), false);
		GameController.Instance.TimeoutGame(_player.Data.ID);
	}

	#endregion
}

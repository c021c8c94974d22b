using System;
using UnityEngine;

/// <summary>
/// A step that a lore card or the attack phase runs while a player picks a target. One runs at a
/// time: GameController reports IsUtilityRunning from TryStartUtility until EndUtility, the phase
/// that listens to the board is paused meanwhile, and the board's taps come here through
/// InteractionManager's events.
/// </summary>
public abstract class UtilityBase : MonoBehaviour
{
	#region Data

	/// <summary>
	/// Raised once from EndUtility, after the phase is resumed and before this component goes.
	/// </summary>
	public event Action<UtilityBase> UtilityEnded = delegate { };

	protected string _instructions = string.Empty;

	private bool _isRunning;
	private bool _isListening;
	private bool _pausedPhase;
	private bool _inputWasEnabled;

	#endregion

	#region Public Methods

	/// <summary>
	/// Refuses, and removes, a utility while another one runs; returns whether it started.
	/// </summary>
	public static bool TryStartUtility(UtilityBase utility)
	{
		if (utility == null)
		{
			return false;
		}

		GameController gameController = GameController.Instance;
		if (gameController.IsUtilityRunning)
		{
			DebugBehaviour.LogWarning("A utility is already running, refusing " + utility);
			Destroy(utility);
			return false;
		}

		gameController.IsUtilityRunning = true;
		utility.BeginUtility();
		return true;
	}

	public void SetInstructions(string instructions)
	{
		_instructions = instructions;
	}

	/// <summary>
	/// Restores input and the paused phase, reports the end and removes this component. Later calls
	/// do nothing.
	/// </summary>
	public void EndUtility()
	{
		if (!_isRunning)
		{
			return;
		}

		_isRunning = false;
		StopListening();
		StopAllCoroutines();
		HexBoard.UnselectHex();
		HexBoard.ClearHighlights();

		GameController gameController = GameController.Instance;
		gameController.IsUtilityRunning = false;
		InteractionManager.Instance.SetInputEnabled(_inputWasEnabled);
		if (_pausedPhase && gameController.CurrentPhase != null)
		{
			gameController.CurrentPhase.ResumePhase();
		}

		UtilityEnded(this);
		Destroy(this);
	}

	#endregion

	#region Protected Methods

	/// <summary>
	/// By default the local player chooses: taps are listened for and the instructions shown.
	/// </summary>
	protected virtual void StartUtility()
	{
		ListenForSelection();

		if (!string.IsNullOrEmpty(_instructions))
		{
			GameUIManager.Instance.NotificationArea.TextNotification.ShowText(_instructions);
		}
	}

	/// <summary>
	/// Input is switched on while listening, since a utility may start with it off (mid combat).
	/// </summary>
	protected void ListenForSelection()
	{
		if (_isListening)
		{
			return;
		}

		_isListening = true;
		InteractionManager interactionManager = InteractionManager.Instance;
		interactionManager.SelectedHex += OnSelectedHex;
		interactionManager.SelectedUnit += OnSelectedUnit;
		interactionManager.SelectedNothing += OnSelectedNothing;
		interactionManager.SetInputEnabled(true);
	}

	/// <summary>
	/// Called once the choice is made; the utility still counts as running until EndUtility.
	/// </summary>
	protected void StopListening()
	{
		if (!_isListening)
		{
			return;
		}

		_isListening = false;
		InteractionManager interactionManager = InteractionManager.Instance;
		interactionManager.SelectedHex -= OnSelectedHex;
		interactionManager.SelectedUnit -= OnSelectedUnit;
		interactionManager.SelectedNothing -= OnSelectedNothing;
	}

	protected virtual void OnSelectedHex(HexController hex)
	{
	}

	protected virtual void OnSelectedUnit(UnitController unit)
	{
	}

	protected virtual void OnSelectedNothing()
	{
	}

	#endregion

	#region Private Methods

	private void BeginUtility()
	{
		_isRunning = true;
		_inputWasEnabled = InteractionManager.Instance.GetInputEnabled();

		// A phase listens to the board only on a human player's turn (PhaseBase.BeginPhase), so
		// only then is it paused, and resumed again in EndUtility.
		GameController gameController = GameController.Instance;
		_pausedPhase = gameController.CurrentPhase != null && !gameController.CurrentPlayer.IsAI;
		if (_pausedPhase)
		{
			gameController.CurrentPhase.PausePhase();
		}

		StartUtility();
	}

	#endregion
}

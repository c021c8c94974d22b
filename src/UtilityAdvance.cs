using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// After a won combat, the attacker may advance into the hex its defender left. The owner of the
/// attacker decides: the local player taps the highlighted hex to advance or the attacker's own hex
/// to stay, an AI player's choice comes from AIUtilityLogic, and a network opponent's choice
/// arrives as a NetMessageAdvance. All three go through the same rule, TryChoose.
/// </summary>
public class UtilityAdvance : UtilityBase
{
	#region Data

	/// <summary>
	/// Destination hexes (1D net index) chosen by the network opponent, filled by
	/// NetMessageAdvance in the order the decisions were made.
	/// </summary>
	public static Queue<uint> NetAdvanceDecisions = new Queue<uint>();

	protected UnitController _unit;
	protected HexController _evacuatedHex;
	protected HashSet<HexController> _destinations = new HashSet<HexController>();

	private bool _isLocalChoice;

	#endregion

	#region Public Methods

	public void Initialize(UnitController attacker, HexController evacuatedHex)
	{
		_unit = attacker;
		_evacuatedHex = evacuatedHex;
		_destinations = GetDestinations();
	}

	#endregion

	#region UtilityBase Overrides

	protected override void StartUtility()
	{
		GameController gameController = GameController.Instance;
		PlayerController owner = gameController.GetPlayerForID(_unit.UnitData.PlayerID);

		if (owner.IsAI)
		{
			TryChoose(ChooseForAI());
		}
		else if (!owner.IsLocalPlayer && !gameController.CurrentMission.IsPassAndPlay)
		{
			StartCoroutine(CoroutineWaitForNetDecision());
		}
		else
		{
			_isLocalChoice = true;
			base.StartUtility();
			ShowDestinations();
		}
	}

	protected override void OnSelectedHex(HexController hex)
	{
		TryChoose(hex);
	}

	protected override void OnSelectedUnit(UnitController unit)
	{
		if (unit != null)
		{
			OnSelectedHex(unit.CurrentHex);
		}
	}

	#endregion

	#region Protected Methods

	protected virtual HashSet<HexController> GetDestinations()
	{
		return new HashSet<HexController> { _evacuatedHex };
	}

	protected virtual HexController ChooseForAI()
	{
		return AIUtilityLogic.PerformAdvance(_unit, _evacuatedHex);
	}

	/// <summary>
	/// The path always starts on the attacker's hex and steps into the evacuated hex.
	/// </summary>
	protected virtual List<AStarNode> GetPathTo(HexController destination)
	{
		return new List<AStarNode> { _unit.CurrentHex.Node, destination.Node };
	}

	#endregion

	#region Private Methods

	/// <summary>
	/// The attacker's own hex means staying; any hex outside the destinations is refused.
	/// </summary>
	private bool TryChoose(HexController hex)
	{
		if (hex == null || (hex != _unit.CurrentHex && !_destinations.Contains(hex)))
		{
			DebugBehaviour.Log("UtilityAdvance - Not an advance destination: " + hex);
			return false;
		}

		StopListening();
		if (_isLocalChoice)
		{
			NetworkMessageController.SendMessage(new NetMessageAdvance(HexBoard.GetNetIndex1D(hex)));
		}

		StartCoroutine(CoroutineAdvanceTo(hex));
		return true;
	}

	private void ShowDestinations()
	{
		HexBoard.ClearHighlights();
		HexBoard.SetHighlight(_unit.CurrentHex, HexBoard.HexHighlightType.Selectable);
		foreach (HexController hex in _destinations)
		{
			HexBoard.SetHighlight(hex, HexBoard.HexHighlightType.Move);
		}
	}

	private IEnumerator CoroutineWaitForNetDecision()
	{
		// A decision that is no destination of this advance is dropped and the next one awaited.
		do
		{
			while (NetAdvanceDecisions.Count == 0)
			{
				yield return null;
			}
		}
		while (!TryChoose(HexBoard.GetHex(NetAdvanceDecisions.Dequeue())));
	}

	private IEnumerator CoroutineAdvanceTo(HexController destination)
	{
		HexBoard.ClearHighlights();
		if (destination != _unit.CurrentHex)
		{
			yield return StartCoroutine(_unit.CoroutineMoveUnit(GetPathTo(destination)));
		}

		EndUtility();
	}

	#endregion
}

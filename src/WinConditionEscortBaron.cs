/*
 * Runs an escort mission on top of the assassination-defence rules. The baron unit is located and
 * adjusted at start, and hexes carrying an escort-destination marker become the goals. Each
 * scoring turn checks whether the baron stands on one of them; if so, a sound plays and the baron
 * is walked off the grid before base scoring. The same check drives the AI hooks, which hold
 * attacks on goal hexes and rank goal hexes above others.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

public class WinConditionEscortBaron : WinConditionAssassinationDefend
{
	/// <summary>
	/// Set only by FindBaron. When no living baron is found it stays null, so every baron check
	/// returns false or does nothing.
	/// </summary>
	private UnitController _baron;
	private bool _escortReachedGoal;

	public WinConditionEscortBaron(XElement xmlElement) : base(xmlElement)
	{
	}

	public override void InitializeWinCondition(PlayerController player, PlayerController opponent)
	{
		// Runs before the base initialisation. If no baron is found, none of the stat or ability
		// changes below are applied.
		FindBaron();
		if (_baron != null)
		{
			_baron.UnitData.CombatValue = 2;
			_baron.UnitData.CurrentHP = 6;
			_baron.UnitData.MaxHP = 6;
			UnitAbilityPursue pursueAbility = _baron.GetComponent<UnitAbilityPursue>();
			if (pursueAbility != null)
			{
				UnityEngine.Object.Destroy(pursueAbility);
			}
			UnitAbilityImmovable immovableAbility = _baron.GetComponent<UnitAbilityImmovable>();
			if (immovableAbility != null)
			{
				UnityEngine.Object.Destroy(immovableAbility);
			}
			_baron.UnitView.SetHealthPips(false);
		}
		base.InitializeWinCondition(player, opponent);
		// Assigned after the base call, so this value replaces whatever base initialisation leaves
		// in the field.
		_bitShiftedPlayerIdToScoreOn = BitShiftPlayerId(opponent.Data.ID);
	}

	public override bool ShouldHoldAttack(UnitController unit)
	{
		if (EscortReachedGoal())
		{
			return _goalHexes.Contains(unit.CurrentHex);
		}
		return false;
	}

	public override float GetHexWeight(HexController hex)
	{
		if (IsGoalHex(hex))
		{
			// Goal hexes get a flat weight of 10, ignoring their own hex score.
			return 10f;
		}
		return hex.Data.GetHexScore();
	}

	public override IEnumerator CoroutineScoreTurn()
	{
		_escortReachedGoal = EscortReachedGoal();
		if (_escortReachedGoal)
		{
			AudioController.Play(SoundHookID.Mission_CaravanVP);
			// The baron moves ten units along Vector3.back from where it stands, leaving the grid,
			// before base scoring runs.
			yield return PersistentGameObject.Instance.StartCoroutine(CoroutineFleeBaron());
		}
		yield return PersistentGameObject.Instance.StartCoroutine(base.CoroutineScoreTurn());
	}

	protected override IList<HexController> FindGoalHexes()
	{
		return new List<HexController>(from hex in HexBoard.GetAllHexes()
			where hex != null && hex.HasComponent<MissionHexEscortDestination>()
			select hex);
	}

	private bool EscortReachedGoal()
	{
		if (_baron != null)
		{
			return _goalHexes.Contains(_baron.CurrentHex);
		}
		return false;
	}

	private void FindBaron()
	{
		IEnumerable<UnitController> barons = UnitManager.FindUnits((UnitController unit) => unit != null && !unit.UnitData.IsDead && unit.UnitData.UnitID == UnitData.UnitType.Daqan_Baron);
		if (barons != null)
		{
			// FirstOrDefault gives null for an empty sequence, and only the first living baron
			// found is tracked.
			_baron = barons.FirstOrDefault();
		}
	}

	private void CreateBaronUnit()
	{
		HexController destinationHex = HexBoard.GetAllHexes().FirstOrDefault((HexController hex) => hex != null && hex.HasComponent<MissionHexEscort>() && hex.Data.IsEmpty);
		_baron = UnitController.CreateUnit(UnitData.UnitType.Daqan_Baron, _player.Data.ID);
		_baron.Initialize(destinationHex, _player.Data.ID);
	}

	private IEnumerator CoroutineFleeBaron()
	{
		if (_baron == null)
		{
			yield break;
		}
		Vector3 startingPos = _baron.transform.position;
		Vector3 goalPosition = startingPos + 10f * Vector3.back;
		yield return PersistentGameObject.Instance.StartCoroutine(UnitController.CoroutineMoveUnitOffGrid(_baron, startingPos, goalPosition));
	}
}

/*
 * Offence variant of the hex-destruction condition. It finds the scene's Gatehouse at
 * initialisation, and razes a building by recording its hex as destroyed and then running the
 * shared gate-razing coroutine with that gatehouse.
 */
using System.Collections;
using System.Xml.Linq;
using UnityEngine;

public class WinConditionGatecrasherOffense : WinConditionDestroyHexes
{
	private Gatehouse _gatehouse;

	public WinConditionGatecrasherOffense(XElement elementWinCondtion)
		: base(elementWinCondtion)
	{
	}

	public override void InitializeWinCondition(PlayerController player, PlayerController opponent)
	{
		base.InitializeWinCondition(player, opponent);
		_gatehouse = Object.FindObjectOfType<Gatehouse>();
	}

	protected override IEnumerator CoroutineRazeBuilding(HexController hex)
	{
		_deadBuildingHexes.Add(hex);
		yield return PersistentGameObject.Instance.StartCoroutine(WinCondition12BOffense.CoroutineRazeGate(hex, _gatehouse));
	}
}

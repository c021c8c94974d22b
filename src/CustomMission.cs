/*
 * Runs a mission from an XML element passed in at construction instead of loading one. It records
 * the network IDs read from each player's NetID element, so that player IDs 0 and 1 can be
 * converted to and from those network IDs.
 */
using System.Xml.Linq;
using UnityEngine;

public class CustomMission : Mission
{
	private int _player0NetId;

	private XElement _ourMissionXML;

	private int _player1NetId = 1;

	public CustomMission(XElement customMissionXML)
	{
		_ourMissionXML = customMissionXML;
		LoadBasicXMLData();
		_missionType = PersistentGameObject.Instance.ActiveMission;
	}

	public int GetNetIDForPlayerID(int playerId)
	{
		return (playerId != 0) ? _player1NetId : _player0NetId;
	}

	public int GetPlayerIdFromNetId(int netId)
	{
		// Any net ID other than player 0's maps to player 1, so an unknown ID such as 7 yields 1.
		return (netId != _player0NetId) ? 1 : 0;
	}

	protected override XElement LoadMissionXML()
	{
		return _ourMissionXML;
	}

	protected override void AssignNetIDs(PlayerController player, XElement xmlPlayerParent)
	{
		if (NetworkController.IsConnected)
		{
			if (player.Data.ID == 0)
			{
				FENVIBEXTools.TryParseInt(xmlPlayerParent.Element("NetID"), out _player0NetId, -1);
			}
			else
			{
				FENVIBEXTools.TryParseInt(xmlPlayerParent.Element("NetID"), out _player1NetId, -1);
			}
		}
		base.AssignNetIDs(player, xmlPlayerParent);
	}
}

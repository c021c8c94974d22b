using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What one side of a battle is: its id (0 or 1), faction, name and colour, lore and score, the
/// camera side it watches from, its deployment budget and the army it may deploy. The mission XML
/// fills most of it (Mission.LoadMissionPlayerBasicXML); PlayerController acts on it.
/// </summary>
[Serializable]
public class PlayerData
{
	#region Nested Types

	/// <summary>
	/// The colour a player's units and UI are tinted with; also names the folder of the unit
	/// textures ("Textures/Units/3D/Blue/...").
	/// </summary>
	public enum PlayerColor
	{
		Blue,
		Red
	}

	/// <summary>
	/// The units a player may deploy: one entry per unit type with its quantity and cost.
	/// </summary>
	[Serializable]
	public class PlayerArmyData
	{
		public List<PlayerArmyUnit> KnownArmyUnits = new List<PlayerArmyUnit>();
	}

	#endregion

	#region Constants

	public static readonly Color kBlueColor = new Color(0.06666667f, 0.4745098f, 0.91764706f);
	public static readonly Color kRedColor = new Color(0.8392157f, 0.16470589f, 0.08627451f);

	private const string kFactionIconPath = "Factions/Sigil_";

	#endregion

	#region Data

	public int ID;
	public Faction Faction;
	public string PlayerName = NetworkLobbyControllerBase.kDefaultName;
	public int LoreCount;
	public int Score;

	/// <summary>
	/// The player watches from the board's top side (the mission's side="Top"); the camera and the
	/// board's section lookups flip for it.
	/// </summary>
	public bool UseAltCamera;

	/// <summary>
	/// Deployment points the player may spend; -1 when the mission gives none.
	/// </summary>
	public int MaxDeploymentLimit = -1;

	/// <summary>
	/// Only one defensive lore card per turn; set when one is paid for, cleared when the player's
	/// turn begins.
	/// </summary>
	public bool PlayedDefensiveLoreCardThisTurn;

	public PlayerArmyData ArmyData = new PlayerArmyData();

	/// <summary>
	/// Raised when Color is set, with the new tint.
	/// </summary>
	public event Action<PlayerData, Color> ColorChanged = delegate { };

	private PlayerColor _color;

	#endregion

	#region Properties

	public PlayerColor Color
	{
		get { return _color; }
		set
		{
			_color = value;
			ColorChanged(this, TintColor);
		}
	}

	public Color TintColor
	{
		get { return GetTintColor(_color); }
	}

	/// <summary>
	/// Resources path of the faction's sigil; bandits fight under the Daqan sigil.
	/// </summary>
	public string FactionIcon
	{
		get { return kFactionIconPath + (Faction == Faction.Uthuk ? Faction.Uthuk : Faction.Daqan); }
	}

	#endregion

	#region Static Methods

	/// <summary>
	/// Uthuk armies are red, the Daqan and their bandit allies blue.
	/// </summary>
	public static PlayerColor GetDefaultColor(Faction faction)
	{
		return faction == Faction.Uthuk ? PlayerColor.Red : PlayerColor.Blue;
	}

	/// <summary>
	/// The colour of the second of two players of one faction: the other faction's colour.
	/// </summary>
	public static PlayerColor GetAltColor(Faction faction)
	{
		return GetDefaultColor(faction) == PlayerColor.Red ? PlayerColor.Blue : PlayerColor.Red;
	}

	public static Color GetTintColor(PlayerColor color)
	{
		return color == PlayerColor.Red ? kRedColor : kBlueColor;
	}

	#endregion

	public override string ToString()
	{
		return string.Format("[PlayerData: ID={0}, Name={1}, Faction={2}, Color={3}]", ID, PlayerName, Faction, _color);
	}
}

/*
 * Holds one lobby participant's id, name, AI flag, ready state, faction and unit unlock packet.
 * The id and AI flag are set only by a constructor. The name, ready flag, faction and unlocks can
 * be changed through their properties.
 */
using UnityEngine;

// This class represents the player in a lobby
public class LobbyPlayer
{
	/// <summary>
	/// This is assigned by neither constructor, so every player starts not ready until IsReady is
	/// set.
	/// </summary>
	protected bool _isReady;

	protected Faction _faction;
	protected GameUnlocks.UnitUnlockPacket _unlocks;
	protected string _name;

	protected bool _isAI = false;
	protected int _id;

	// This is for local and AI players only
	public LobbyPlayer(int id, string name, bool isAI, Faction faction, GameUnlocks.UnitUnlockPacket unlocks)
	{
		_id = id;
		_name = name;
		_isAI = isAI;
		_faction = faction;
		_unlocks = unlocks;
	}

	// This is for remote players
	public LobbyPlayer(int id, string name, bool isAI, Faction faction)
	{
		// Unlocks is not assigned here, so it keeps its default value until it is set through the
		// Unlocks property.
		_id = id;
		_name = name;
		_isAI = isAI;
		_faction = faction;
	}

	public virtual string PlayerName
	{
		get { return _name; }
		set { _name = value; }
	}

	public virtual int Id
	{
		get {return _id;}
	}

	public bool IsAI
	{
		get { return _isAI; }
	}
	
	public bool IsReady
	{
		get { return _isReady; }
		set { _isReady = value; }
	}
	
	public Faction Faction
	{
		get { return _faction; }
		set { _faction = value; }
	}

	public GameUnlocks.UnitUnlockPacket Unlocks
	{
		get { return _unlocks; }
		set { _unlocks = value; }
	}

	public override string ToString()
	{
		// Reads through the properties, so a subclass that overrides PlayerName or Id changes this
		// output too.
		return string.Format("[LobbyPlayer: PlayerName={0}, Id={1}, IsAI={2}, IsReady={3}, Faction={4}, Unlocks={5}]", PlayerName, Id, IsAI, IsReady, Faction, Unlocks);
	}
}

using System;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// Board hex that shows each player's remaining lore orbs; both counts start at the maximum of six.
/// </summary>
public class MissionHexArcaneLore : MissionHexImportant
{
	const int kMaxNumOrbs				= 6;

	private EffectArcaneLore			_effect			= null;
	
	private int							_orbCountPlayer0	= kMaxNumOrbs;
	
	private int							_orbCountPlayer1	= kMaxNumOrbs;

	public int GetOrbCount(int playerId)
	{
		// Any id other than 0 reads player 1's count.
		return (playerId == 0) ? _orbCountPlayer0 : _orbCountPlayer1;
	}

	public override void InitializeHex(XElement element)
	{
		// The effect starts with all six orbs per player, so InitializeHex removes the surplus
		// below.
		_effect = EffectFactory.Create(EffectType.ArcaneLore, transform.position) as EffectArcaneLore;

		PlayerController playerA = GameController.Instance.GetPlayerForID(0);
		PlayerController playerB = GameController.Instance.GetPlayerForID(1);
				
		// Both players are subscribed; each handler unsubscribes only the player whose color
		// changed.
		playerA.Data.ColorChanged += OnColorChanged;
		playerB.Data.ColorChanged += OnColorChanged;

		// set orb counts correctly
		int orbCount = 0;
		XAttribute orb0Ele = element.Attribute("Player0OrbCount");
		// A missing or unparsable attribute keeps the count at six.
		if (orb0Ele != null && int.TryParse(orb0Ele.Value, out orbCount))
		{
			_orbCountPlayer0 = orbCount;
		}

		XAttribute orb1Ele = element.Attribute("Player1OrbCount");
		if (orb1Ele != null && int.TryParse(orb1Ele.Value, out orbCount))
		{
			_orbCountPlayer1 = orbCount;
		}
				
		// set number of orbs visible
		for (int index = 0; index < kMaxNumOrbs - _orbCountPlayer0; ++index)
		{
			_effect.RemoveOrb(0);
		} // end for

		for (int index = 0; index < kMaxNumOrbs - _orbCountPlayer1; ++index)
		{
			_effect.RemoveOrb(1);
		} // end for
	} // end InitializeHex

    public void RemoveOrb(int playerId)
    {
		if (playerId == 0)
        {
			// The count is lowered even when it stays at or above six, so only counts below six
			// remove a visible orb.
			_orbCountPlayer0--;

			// only decrement orb counters
			if (_orbCountPlayer0 < kMaxNumOrbs)
			{
                _effect.RemoveOrb(0);
			} // end if
		}
		else if (playerId == 1)
		{
			_orbCountPlayer1--;

			// only decremnts orb counters
			if (_orbCountPlayer1 < kMaxNumOrbs)
			{
				_effect.RemoveOrb(1);
			} // end if
		}
		else
		{
			DebugBehaviour.LogWarning("Unknown player id detected: " + playerId);
		} // end if else if else

    } // end RemoveOrb

	/// <summary>
	/// Fires once per player, passing that player's color to the effect.
	/// </summary>
	private void OnColorChanged(PlayerData playerData, Color newColor)
	{
		if (playerData == null) // If the player has a null PlayerData, there is no point in continuing
		{
			return;
		}

		// Remove the listener so the current method is not trigger more than once if the color is changed
		playerData.ColorChanged -= OnColorChanged;

		_effect.InitializeColors(playerData.ID, newColor);

	} // end OnColorChanged
} // end MissionHexArcaneLore

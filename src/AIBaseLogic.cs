using UnityEngine;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Shared AI scoring helpers. InitializeAI must run before any hex scoring, because the attackable
/// hex list is created there and GetHexScoreForUnit clears it without a null check.
/// </summary>
public static class AIBaseLogic 
{
	#region enum

	public enum AIDifficulty
	{
		Invalid,
		Easy,
		Medium,
		Hard
	}

	#endregion

	#region Fields

	private static LoreCostComparer s_costComparer = null;
	private static List<HexController> s_attackableHexesList = null;

	public static AIOrders CurrentOrders = null;

	// Picks between choices the AI rates equally.
	public static readonly System.Random RandomInstance = new System.Random();

	#endregion

	#region Members

	public static void InitializeAI()
	{
		CurrentOrders = null;
		s_costComparer = new LoreCostComparer();
		// One list is reused for every hex score to avoid allocating per call, so
		// GetHexScoreForUnit is not reentrant and its contents are only valid until the next call.
		s_attackableHexesList = new List<HexController>(32);
	}

	public static void ShutdownAI()
	{
		if(CurrentOrders != null)
		{
			CurrentOrders.Reset();
			CurrentOrders = null;
		}
		s_costComparer = null;
		if(s_attackableHexesList != null)
		{
			s_attackableHexesList.Clear();
			s_attackableHexesList = null;
		}
	}

	public static float GetHexScoreForUnit( UnitController unit )
	{
		if( unit == null )
		{
			return 0f;
		}

		return GetHexScoreForUnit( unit, unit.CurrentHex );
	}

	public static float GetHexScoreForUnit( UnitController unit, HexController hex )
	{
		int unused = 0;
		return GetHexScoreForUnit( unit, hex, out unused );
	}

	/// <summary>
	/// Scores how good it is for the unit to stand on the hex. With 3 HP and a mission weight of 2,
	/// the base is (0.001 + 2) * 1.3 = 2.6013 before the attack score and hot zone factor. A null
	/// unit or hex gives 0 with no targets.
	/// </summary>
	public static float GetHexScoreForUnit( UnitController unit, HexController hex, out int numTargets )
	{
		numTargets = 0;

		if( unit == null || hex == null )
		{
			return 0f;
		}

		int unitPlayerId = unit.UnitData.PlayerID;
		// Starting above zero keeps the health and hot zone multipliers meaningful when the
		// mission weight is zero.
		float hexScore = 0.001f;

		// Weight from the scenario objective
		hexScore += AIBaseLogic.GetHexWeightForUnit( hex, unit );

		// Weight based on the unit's current health
		hexScore *= 1f + ( 0.1f * unit.UnitData.CurrentHP );

		s_attackableHexesList.Clear();
		if( unit.CanAttack( requiresActivation:false )  )
		{
			// The list is only filled when the unit can attack, so numTargets stays 0 for units
			// that cannot.
			PhaseAttack.AddAttackableHexes( unit, hex, s_attackableHexesList );
		}

		numTargets = s_attackableHexesList.Count;
		
		bool hasTargets = numTargets > 0;

		// Add the score of the best attack from this hex
		if(hasTargets)
		{
			HexController unusedHex;

			float attackScore = AICombatPhaseLogic.GetBestAttackScore( unit, hex, s_attackableHexesList, out unusedHex );
			
			hexScore += attackScore;
		}

		//Check if there is a hot zone to be close to before being further weighted
		if(!unit.UnitData.IsRanged || !hasTargets)
		{
			hexScore *= HotZoneHeuristic( hex, unitPlayerId );
		}

		return hexScore;
	}

	/// <summary>
	/// Weights the hex based off of the type of victory goal it is
	/// </summary>
	/// <returns>The hex weight for player.</returns>
	/// <param name="hex">Hex.</param>
	/// <param name="playerId">Player identifier.</param>
	public static float GetHexWeightForPlayer( HexController hex, int playerId )
	{
		return ( GameController.Instance.CurrentMission.GetHexWeightForPlayer( hex, playerId ) );
	}

	/// <summary>
	/// Weights the hex based off of the type of victory goal it is
	/// </summary>
	/// <returns>The hex weight for unit.</returns>
	/// <param name="hex">Hex.</param>
	/// <param name="unit">Unit.</param>
	public static float GetHexWeightForUnit( HexController hex, UnitController unit )
	{
		return GameController.Instance.CurrentMission.GetHexWeightForUnit( hex, unit );
	}

	public static bool IsGoalHexForPlayer( HexController hex, int playerId )
	{
		return GameController.Instance.CurrentMission.IsGoalHexForPlayer( hex, playerId );
	}

	public static bool WillScoreThisTurn( HexController hex, UnitController unit )
	{
		WinConditionBase winCond = GameController.Instance.CurrentMission.GetWinConditionForPlayerID( unit.UnitData.PlayerID );
		return winCond.WillScoreThisTurn( unit );
	}

	//How much can we score this turn
	public static float HotZoneHeuristic( HexController hex, int playerId )
	{
		WinConditionBase winCond = GameController.Instance.CurrentMission.GetWinConditionForPlayerID( playerId );
		if(winCond == null)
		{
			return 0;
		}
	
		return winCond.GetHotZoneWeight( hex );
	}

	public static int GetTotalLoreCost( int playerId )
	{
		PlayerController player = GameController.Instance.GetPlayerForID( playerId );
		if( player == null )
		{
			return 0;
		}

		LoreCardBase[] loreCards = player.GetLoreHand();
		if( loreCards == null )
		{
			return 0;
		}

		int totalCost = 0;
		for(int i = 0; i < loreCards.Length; ++i )
		{
			if( loreCards[i] != null )
			{
				totalCost += loreCards[i].Cost;
			}
		}

		return totalCost;
	}

	public static void DebugLogLoreCards( List<LoreCardBase> cards )
	{
		if( cards == null || cards.Count == 0 )
		{
			return;
		}

		StringBuilder builder = new StringBuilder();
		builder.AppendLine( "Eligible Cards:" );

		foreach( LoreCardBase card in cards )
		{
			builder.AppendLine( "\t" + card );
		}

		DebugBehaviour.Log( builder.ToString() );
	}

	/// <summary>
	/// Returns only affordable, non-null cards, sorted by the cost comparer. The timing argument is
	/// not used in the filter. Returns null for a missing player or hand.
	/// </summary>
	public static List<LoreCardBase> GetEligibleLoreCards( PlayerController player, int timing )
	{
		if( player == null )
		{
			return null;
		}

		LoreCardBase[] loreCards = player.GetLoreHand();
		if( loreCards == null )
		{
			return null;
		}

		List<LoreCardBase> eligibleCards = new List<LoreCardBase>();
		for(int i = 0; i < loreCards.Length; ++i )
		{
			if( loreCards[i] == null )
			{
				continue;
			}

			bool canCast = loreCards[i].Cost <= player.Data.LoreCount;
			if( canCast )
			{
				eligibleCards.Add( loreCards[i] );
			}
		}

		eligibleCards.Sort( s_costComparer );
		return eligibleCards;
	}

	/// <summary>
	/// Picks a weighted random affordable card. The random range spans the cost of the whole hand,
	/// not only the eligible cards, so a roll past the eligible sum gives no card.
	/// </summary>
	public static LoreCardBase TryChooseLoreCard( int playerId, int timing )
	{
		PlayerController player = GameController.Instance.GetPlayerForID( playerId );
		if( player == null )
		{
			return null;
		}

		LoreCardBase[] loreCards = player.GetLoreHand();
		if( loreCards == null || loreCards.Length == 0 )
		{
			return null;
		}
	
		int availableLore = player.Data.LoreCount;
		List<LoreCardBase> eligibleCards = GetEligibleLoreCards( player, timing );
	
		// Generate a random number on the entire range of lore possible
		int randomNumber = FENVIBEXRandom.Random( -1, GetTotalLoreCost( playerId ) );
	
		// Find the card corresponding to the random number generated
		if( eligibleCards.Count > 0 )
		{
			// The sum starts at zero and grows by each card's cost before its check, so card i covers
			// rolls below the total cost of cards 0..i. For costs 1 and 2, a roll of 0 picks the
			// first card, 1 or 2 picks the second, and anything higher picks none.
			int costSum = 0;
			for( int i = 0; i < eligibleCards.Count; ++i )
			{
				if( eligibleCards[i] == null )
				{
					continue;
				}

				if( eligibleCards[i].Cost > availableLore )
				{
					// The player cannot afford this card, don't play one
					return null;
				}

				// Increase the sum to include this card
				costSum += eligibleCards[i].Cost;

				// If our random number is in the range up to our sum, return it.
				if( randomNumber < costSum )
				{
					return eligibleCards[i];
				}
			}
		}

		return null;
	}

	#endregion
}

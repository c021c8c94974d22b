using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Phase specific AI logic
public static class AICombatPhaseLogic
{
	#region Fields

	public const float kHoldAttackThreshold = -1f;

	#endregion

	#region Members

	/// <summary>
	/// Returns null and leaves the attacker null unless some pair scores above
	/// kHoldAttackThreshold. The first attacker with the highest score wins ties.
	/// </summary>
	public static UnitController GetBestTarget( IEnumerable<UnitController> unitsThatCanAttack, out UnitController attackingUnit )
	{
		attackingUnit = null;
		float bestScore				= kHoldAttackThreshold;
		float currentScore		    = float.MinValue;
		UnitController bestTarget   = null;
		UnitController bestAttacker = null;
		UnitController target       = null;

		// Get the scores for the attacker/target pairs
		foreach( UnitController unit in unitsThatCanAttack )
		{
			currentScore = GetScoreForAttackingUnit( unit, out target );
			if( currentScore > bestScore )
			{
				bestScore    = currentScore;
				bestTarget   = target;
				bestAttacker = unit;
			}
		}

		// Check whether the best target was decided
		if( bestScore <= kHoldAttackThreshold )
		{
			return null;
		}

		attackingUnit = bestAttacker;
		// Return the best target
		return bestTarget;
	}

	/// <summary>
	/// Checks all hexes that a unit can attack and determines the scroe of a unit's best possible attack.
	/// </summary>
	/// <returns>The score for attacking unit.</returns>
	/// <param name="attackingUnit">Attacking unit.</param>
	public static float GetScoreForAttackingUnit( UnitController attackingUnit, out UnitController bestTarget )
	{
		bestTarget = null;
		float bestScore = float.MinValue;
		float currentScore = float.MinValue;
		IEnumerable<HexController> attackableHexes = PhaseAttack.FindAttackableHexes( attackingUnit );

		float unitScore = AIBaseLogic.GetHexScoreForUnit( attackingUnit, attackingUnit.CurrentHex );
	
		foreach( HexController hexToAttack in attackableHexes )
		{
			bool canCounter = CombatLogic.CanDefenderCounterAttack( attackingUnit, hexToAttack.Data.CurrentUnit, attackingUnit.CurrentHex, hexToAttack );
			bool shouldHold = ShouldHold( hexToAttack, attackingUnit );

			// Check whether our unit has a reason to hold
			if(shouldHold && canCounter)
			{
				continue;
			}

			float defenseHexScore = AIBaseLogic.GetHexWeightForPlayer( hexToAttack, attackingUnit.UnitData.PlayerID );
			float defUnitHexScore = AIBaseLogic.GetHexScoreForUnit( hexToAttack.Data.CurrentUnit, hexToAttack );

			if( AIBaseLogic.WillScoreThisTurn( hexToAttack, attackingUnit )
				&& unitScore - defUnitHexScore >  defenseHexScore
				&& canCounter )
			{
				// You REALLY want to hold the line!
				continue;
			}

			float netDamage = GetNetExpectedValueDamage( attackingUnit, hexToAttack.Data.CurrentUnit, attackingUnit.CurrentHex, hexToAttack );

			currentScore = unitScore + defUnitHexScore + netDamage;


			// The mission weight of the target hex counts only when taking it is likely: an
			// adjacent attack after which the unit would advance, or a ranged attack from a
			// distance.
			if( HexHelper.AreAdjacentHexes( attackingUnit.CurrentHex, hexToAttack ) )
			{
				if(WouldAdvance( attackingUnit, hexToAttack ) )
				{

					currentScore += defenseHexScore;
				}
			}
			else if( attackingUnit.UnitData.IsRanged )
			{
				currentScore += defenseHexScore;
			}

			if(currentScore < 0)
			{
				continue;
			}

			if( currentScore > bestScore )
			{
				bestScore = currentScore;
				bestTarget = hexToAttack.Data.CurrentUnit;
			}
		}

		return bestScore;
	}

	/// <summary>
	/// Gets the best attack score.
	/// </summary>
	/// <returns>The best attack score.</returns>
	/// <param name="attackableHexes">Attackable hexes.</param>
	/// <param name="hex">Hex.</param>
	public static float GetBestAttackScore( UnitController unitToAttackWith, 
											HexController hexToAttackFrom, 
											IEnumerable<HexController> attackableHexes,
											out HexController hexToAttack )
	{
		hexToAttack = null;

		if( attackableHexes == null || unitToAttackWith == null )
		{
			DebugBehaviour.LogError( "Cannot get score for null input." );
			return float.MinValue;
		}

		// Assure exhaustive search
		Dictionary<DieResult, float> resultPercentages = unitToAttackWith.GetCombatDieSymbolPercentages();
		float bestScore    = float.MinValue;
		float currentScore = bestScore;

		foreach( HexController attackHex in attackableHexes )
		{
			// Get the expected value for this attack opportunity
			currentScore = GetNetExpectedValueDamage( unitToAttackWith, 
													  attackHex.Data.CurrentUnit, 
													  hexToAttackFrom, 
													  attackHex );

			// Weight the quality of taking this hex
			currentScore += AIBaseLogic.GetHexWeightForPlayer( attackHex, unitToAttackWith.UnitData.PlayerID );

			// Encourage invading lore hexes
			currentScore += GetExpectedLoreValue( PhaseAttack.GetNumberOfDiceToRoll( unitToAttackWith, 
																					        attackHex.Data.CurrentUnit, 
																					        false ),
												  resultPercentages ) * ( 3f/10f );

			// Check whether this has the highest score
			if( currentScore > bestScore )
			{
				bestScore = currentScore;
				hexToAttack = attackHex;
			}
		}

		// Modify expected value with multi-attack, if applicable
		float finalResult = bestScore;
		// Only positive scores are boosted, so a bad attack is never made to look worse. Each
		// usable multi-attack modifier adds the base score once more.
		if( bestScore > 0f )
		{
			ModifierCombatMultiAttack[] combatModifiers =
				ModifierTargetExtensions.GetModifiersFast<ModifierCombatMultiAttack>( unitToAttackWith, false );

			for( int i = 0; i < combatModifiers.Length; ++i )
			{
				if( combatModifiers[i] != null && combatModifiers[i].CanUseMultiAttackFromHex( hexToAttackFrom ) )
				{
					// Hitting a unit with multi-attack doubles the expected value
					// score
					finalResult += bestScore;
				}
			}
		}

		return finalResult;
	}

	/// <summary>
	/// Gets the net expected value an attack potentially unloads on the defending unit. If the sum
	/// exceeds the health of the defending unit, then the defending unit will be killed.
	/// </summary>
	/// <returns>The expected value damage.</returns>
	/// <param name="attackingUnit">Attacking unit.</param>
	/// <param name="defendingUnit">Defending unit.</param>
	/// <param name="attackingHex">Attacking hex.</param>
	/// <param name="defendingHex">Defending hex.</param>
	public static float GetNetExpectedValueDamage( UnitController attackingUnit, UnitController defendingUnit,
												   HexController attackingHex, HexController defendingHex )
	{
		float defenderResult = 0f;
		float killWeight = 0f;

		float attackerResult = GetExpectedValueDamage(attackingUnit, defendingUnit, attackingHex, defendingHex);

		//Test whether we kill them, giving us more points this turn
		if( attackerResult >= defendingUnit.UnitData.CurrentHP )
		{
			killWeight += 10f/100f;
		}

		// Do they counter attack?
		if( CombatLogic.CanDefenderCounterAttack( attackingUnit, defendingUnit, attackingHex, defendingHex ) )
		{
			// How much does our defending unit damage us?
			defenderResult = GetExpectedValueDamage( defendingUnit, attackingUnit, defendingHex, attackingHex );

			//Check if the counter attack kills us and/or we are going to die soon
			if(defenderResult > attackingUnit.UnitData.CurrentHP ||
			   attackingUnit.IsWeak)
			{
				killWeight -= 1f/10f;
			}

		}

		// Subtract the expected value for the counter attack to prioritize damage-nonSustaining
		// movement
		return killWeight + attackerResult - defenderResult;
	}

	/// <summary>
	/// Gets the expected value damage.
	/// </summary>
	/// <returns>The expected value damage.</returns>
	/// <param name="attackingUnit">Attacking unit.</param>
	/// <param name="defendingUnit">Defending unit.</param>
	/// <param name="attackingHex">Attacking hex.</param>
	public static float GetExpectedValueDamage( UnitController attackingUnit, UnitController defendingUnit,
												HexController attackingHex,   HexController defendingHex )
	{
		if( attackingUnit == null || defendingUnit == null )
		{
			DebugBehaviour.LogError( "Cannot have null units." );
			return -1f;
		}

		Dictionary<DieResult, float> resultPercentages = attackingUnit.GetCombatDieSymbolPercentages();
		if( resultPercentages == null )
		{
			DebugBehaviour.LogError( "Cannot have null percentages." );
			return -1f;
		}

		int numberOfDiceRolling = PhaseAttack.GetNumberOfDiceToRoll( attackingUnit, defendingUnit, attackingHex, defendingHex, false );
		float result = GetExpectedHitValue( attackingUnit, defendingUnit, numberOfDiceRolling, resultPercentages );

		//Include modifiers on the hex that will reduce the damage
		ModifierCombatDamageBlock[] damageBlockers = defendingHex.GetComponents< ModifierCombatDamageBlock >();
		if( damageBlockers != null && damageBlockers.Length > 0 )
		{
			int damageBlocked = 0;
			for(int i = 0; i < damageBlockers.Length; ++i )
			{
				if( !damageBlockers[i].IsHidden )
				{
					damageBlocked += damageBlockers[i].DamageToIgnore;
				}
			}
			result = Mathf.Max( result - damageBlocked, 0 );
		}

		float expectedRetreat = GetNetExpectedRetreatValue( attackingUnit, 
															defendingUnit, 
															numberOfDiceRolling, 
															resultPercentages  );
		// The expected retreat count is truncated toward zero, so 1.9 counts as 1 retreat.
		int numberOfRetreats = (int)expectedRetreat;

		// Add dice modifying effects
		ModifierCombatAddDieSymbol[] diceModifiers =  attackingUnit.GetComponents<ModifierCombatAddDieSymbol>();
		for(int i = 0; i < diceModifiers.Length; ++i )
		{
			if( diceModifiers[i].IsHidden )
			{
				continue;
			}

			if( diceModifiers[i].AddedSymbol == DieResult.Hit )
			{
				result += 1f;
			}
			else if( diceModifiers[i].AddedSymbol == DieResult.Morale )
			{
				numberOfRetreats += 1;
			}
		}

		if( numberOfRetreats > 0 )
		{
			bool destinationReached = false;
			List<AStarNode> retreatPath = RetreatLogic.Instance.GetRetreatPath( defendingHex,
			                                                                    attackingHex,
			                                                                    numberOfRetreats,
			                                                                    attackingUnit.UnitData.PlayerID,
			                                                                    out destinationReached );

			if( retreatPath != null && ( retreatPath.Count - 1 ) > 0 )
			{
				// The path includes the start hex, so the number of steps is one less than its
				// count. Each retreat the defender cannot take costs one point, standing in for
				// the damage taken when a retreat is blocked.
				int actualRetreats = retreatPath.Count - 1;
				if( !destinationReached && actualRetreats < ( numberOfRetreats ) )
				{
					result += ( numberOfRetreats - actualRetreats ) * 1f;
				}
			}
		}

		// Pursuit is checked against the dice count, not expected damage. Only more than one enemy
		// within pursuit range raises the score, by 10% per enemy. With 3 enemies that is 1.3
		// times the score.
		if( numberOfDiceRolling >= defendingUnit.UnitData.CurrentHP )
		{
			ModifierCombatPursue pursueMod = attackingUnit.GetComponent< ModifierCombatPursue >();
			if( pursueMod != null )
			{
				HashSet< HexController > enemyHexes = HexBoard.GetNeighborHexes( defendingHex, pursueMod.PursuitLevel, delegate( HexController hexToCheck )
				{
					return ( hexToCheck != null && !hexToCheck.Data.IsEmpty && hexToCheck.Data.CurrentUnit.UnitData.PlayerID != attackingUnit.UnitData.PlayerID );
				});
				if( enemyHexes != null && enemyHexes.Count > 1 )
				{
					result *= ( 1f + ( 100f/1000f ) * ( enemyHexes.Count ) );
				}
			}
		}
	
		return result;
	}

	#endregion

	#region Unit logic by extension

	private static float GetExpectedLoreValue( int                                numberOfDiceRolling,
											   Dictionary< DieResult, float > resultPercentages )
	{
		// We only want to encourage the lore, not over-estimate it!
		return ( numberOfDiceRolling ) * resultPercentages[ DieResult.Lore ];
	}

	/// <summary>
	/// Gets the net expected retreat value. This is the Expected amount of
	/// damage the attacker will retreat minus the amount of damage the defender
	/// will block from retreating.
	/// </summary>
	/// <returns>The net expected retreat value.</returns>
	/// <param name="attacker">Attacker.</param>
	/// <param name="defender">Defender.</param>
	/// <param name="numberOfDiceRolling"></param>
	/// <param name="resultPercentages">Result percentages.</param>
	public static float GetNetExpectedRetreatValue( UnitController attacker, UnitController defender,
													int			  numberOfDiceRolling,
													Dictionary< DieResult, float > resultPercentages )
	{
		return Mathf.Max( 
			GetExpectedRetreatValue( attacker, numberOfDiceRolling, resultPercentages ) - GetNumberOfAbsorbedRetreats( defender ), 
			0f 
			);
	}

	/// <summary>
	/// Gets the expected retreat value.
	/// </summary>
	/// <returns>The expected retreat value.</returns>
	/// <param name="unit">Unit.</param>
	/// <param name="numberOfDiceRolling"></param>
	/// <param name="resultPercentages">Result percentages.</param>
	public static float GetExpectedRetreatValue( UnitController unit,	
												 int 		   numberOfDiceRolling,
												 Dictionary< DieResult, float > resultPercentages )
	{
		// The expected retreats per die are the morale chance. With a heroic-ability modifier,
		// Terrify adds twice the heroic chance and Superior Tactics adds it once. Terrify takes
		// precedence when both are present.
		float result = resultPercentages[DieResult.Morale];

		// Heroic results count as extra retreats for some abilities
		if( unit.HasModifier< ModifierCombatHeroicAbility >( ) )
		{
			float heroicResult = resultPercentages[ DieResult.Heroic ];
			UnitAbilityTerrify terrifyAbility =
				unit.GetComponent<UnitAbilityTerrify>();

			UnitAbilitySuperiorTactics superiorTact =
				unit.GetComponent< UnitAbilitySuperiorTactics >();

			if( terrifyAbility != null )
			{
				result += 2f * heroicResult;
			}
			else if( superiorTact != null )
			{
				result += 1f * heroicResult;
			}
		}

		return ( numberOfDiceRolling ) * result;
	}

	/// <summary>
	/// Gets the number of absorbed retreats.
	/// </summary>
	/// <returns>The number of absorbed retreats.</returns>
	/// <param name="unit">Unit.</param>
	private static int GetNumberOfAbsorbedRetreats( UnitController unit )
	{
		UnitAbilityImmovable immovable = 
			unit.GetComponent<UnitAbilityImmovable>();

		// Each immovable level cancels one expected retreat, and the net value is clamped at 0.
		return immovable != null ? immovable.ImmovableLevel : 0;
	}

	/// <summary>
	/// Gets the expected value of a hit, which can be influenced by cards, abilities, and traitss
	/// </summary>
	/// <returns>The expected hit value.</returns>
	/// <param name="attackingUnit">Attacking unit.</param>
	/// <param name="defendingUnit">Defending unit.</param>
	/// <param name="numberOfDiceRolling"></param>
	/// <param name="resultPercentages">Result percentages.</param>
	private static float GetExpectedHitValue( UnitController attackingUnit, 
											  UnitController defendingUnit,
											  int numberOfDiceRolling,
											  Dictionary< DieResult, float > resultPercentages )
	{
		// Frenzy counts heroic symbols as hits. A defender whose morale modifier comes from the
		// Encircle lore card also takes morale as hits. For 3 dice with hit 0.5 and heroic 0.1
		// under Frenzy, the result is 3 * 0.6 = 1.8.
		float hitResult = resultPercentages[DieResult.Hit];

		// Check if we are a frenzying unit
		if(attackingUnit.HasComponent< UnitAbilityFrenzy >())
		{
			hitResult += resultPercentages[ DieResult.Heroic ];
		}
			
		if( defendingUnit.HasComponent< ModifierCombatMoraleAbility >() )
		{
			// Count morale as double value for defenders on lore
			ModifierCombatMoraleAbility moraleMod = defendingUnit.GetComponent< ModifierCombatMoraleAbility >();
			if( moraleMod.Source is LoreCardEncircle )
			{
				hitResult += resultPercentages[ DieResult.Morale ];
			}
		}

		return ( numberOfDiceRolling ) * hitResult;
	}

	#endregion

	#region Private Members

	/// <summary>
	/// Holding is wanted when the win condition says so, or when the attacker is scoring this turn
	/// and the defender's hex is not a goal for its owner.
	/// </summary>
	private static bool ShouldHold( HexController hexToAttack, UnitController attackingUnit )
	{
		// Check whether we want to hold for a victory condition tie
		bool shouldHold = GameController.Instance.CurrentMission.GetWinConditionForPlayerID( attackingUnit.UnitData.PlayerID ).ShouldHoldAttack( attackingUnit );
		if( shouldHold )
		{
			return true;
		}
		// Check whether we are scoring
		bool isAttackingScorer = AIBaseLogic.WillScoreThisTurn( attackingUnit.CurrentHex, attackingUnit );

		// Check whether our defender is scoring
		bool isDefendingScorer = AIBaseLogic.IsGoalHexForPlayer( hexToAttack, hexToAttack.Data.CurrentUnit.UnitData.PlayerID );

		// Hold the line!
		return ( isAttackingScorer && !isDefendingScorer );
	}

	/// <summary>
	/// Checks whether an attack order by a unit would advance
	/// </summary>
	/// <returns><c>true</c> if the attacking unit would advance; otherwise, <c>false</c>.</returns>
	/// <param name="attackingUnit">Attacking unit.</param>
	/// <param name="evacuatedHex">Evacuated hex.</param>
	private static bool WouldAdvance( UnitController attackingUnit, HexController evacuatedHex )
	{
		return GameController.Instance.CurrentMission.GetWinConditionForPlayerID( attackingUnit.UnitData.PlayerID ).ShouldAdvance( attackingUnit, evacuatedHex );
	}

	#endregion
}

/*
 * Holds one combat die face, set directly or drawn at random from a table of face chances; dice
 * order by face, and the subclass attaches two effect types to a face.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CombatDie : IComparable<CombatDie>
{
	public DieResult Result;

	public CombatDie()
	{
		this.Result = DieResult.Invalid;
	}

	public CombatDie( DieResult newResult )
	{
		this.Result = newResult;
	}

	public void RollRandom( Dictionary<DieResult, float> symbolPercentages )
	{
		Result = GetDieSymbolForPercentages( symbolPercentages );
	}

	public const float kFairDieChance = 1f / 6f;		// Each example side has an equal chance to be chosen
	/// <summary>
	/// Adds chances in key enumeration order until the running total exceeds the roll: six sides at
	/// kFairDieChance and a roll of 0.4 give totals 0.17, 0.33 and 0.5, picking the third key; a
	/// roll not below every total gives Miss.
	/// </summary>
	public static DieResult GetDieSymbolForPercentages( Dictionary<DieResult, float> dictPercentages )
	{
		float rngRoll = FENVIBEXRandom.Random( 0f, 1f );
		
		float cumulValue = 0f;
		foreach( var side in dictPercentages.Keys )
		{			
			cumulValue += dictPercentages[side];
			if( rngRoll < cumulValue )
			{
				return side;
			}
		}
		
		return DieResult.Miss;
	}

	public int CompareTo(CombatDie b)
	{
		return this.Result.CompareTo(b.Result);
	}
}

public class CombatDieWithEffects : CombatDie {
	public EffectType EffectPipReveal;
	public EffectType EffectPipContinuous;

	public CombatDieWithEffects( DieResult symbol, EffectType reveal, EffectType continuous ) : base(symbol)
	{
		this.EffectPipReveal = reveal;
		this.EffectPipContinuous = continuous;
	}
}

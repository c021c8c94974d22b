/*
 * Collects the dice for one attack between an attacker and an optional defender, with the hexes
 * each stood on. Dice are usually added with an Invalid face, then RollUnrolledDice fills in just
 * those faces, from the static debug queue first and otherwise from the attacker's face chances.
 * Later steps rewrite faces, re-sort all or a tail of the list, move one symbol's dice to a
 * position, and count or collect dice by face.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CombatResults
{
    private UnitController _attacker;
    private UnitController _defender;

    private HexController _attackingHex;
    private HexController _defendingHex;

    public int NumResultsDisplayed;
    public bool CombatEnded;
    public bool CombatAnimationDisplayed;
    public bool HasPendingRetreat;
    public ModifierTiming CurrentModifierTiming;
    public DieResult DieResultProcessing;


	public List<CombatDie> Dice = new List<CombatDie>();
	/// <summary>
	/// Reads each unit's CurrentHex once at construction, so the stored hexes do not follow later
	/// moves; a null unit gives a null hex.
	/// </summary>
	public CombatResults(UnitController attacker, UnitController defender = null)
		: this(attacker, attacker != null ? attacker.CurrentHex : null, defender, defender != null ? defender.CurrentHex : null)
	{
	}
	
	public CombatResults(UnitController attacker, HexController attackingHex, UnitController defender, HexController defendingHex)
	{
		_attacker = attacker;
		_defender = defender;
		_attackingHex = attackingHex;
		_defendingHex = defendingHex;
	}
	
	public UnitController Attacker
	{
		get { return _attacker; }
	}
	
	public UnitController Defender
	{
		get { return _defender; }
	}
	
	public HexController AttackingHex
	{
		get { return _attackingHex; }
	}
	
	public HexController DefendingHex
	{
		get { return _defendingHex; }
	}

	public override string ToString()
	{
		System.Text.StringBuilder symbolBuilder = new System.Text.StringBuilder();
		foreach( var combatDie in Dice )
		{
			symbolBuilder.Append(combatDie.Result);
			symbolBuilder.Append(",");
		}
		
		return string.Format ("[CombatResults: Attacker={0} Defender={1} Dice={2}]", Attacker, Defender, symbolBuilder.ToString() );
	}

    
	public void AddBlankDice(int numDice)
	{
		for( int idx = 0; idx < numDice; idx++ )
		{
			Dice.Add(new CombatDie(DieResult.Invalid) );
		}
	}

    public void AddDieToRoll( CombatDie dieToAdd )
	{
		Dice.Add(dieToAdd);
	}
	
	public void Sort()
	{
		Dice.Sort();
	}
	
	/// <summary>
	/// Keeps dice before startIndex in place and insertion-sorts the rest: each die goes before the
	/// first tail die it compares less than or equal to, so equal faces end up in reverse of their
	/// earlier order. Dice is replaced by a new list.
	/// </summary>
	public void Sort(int startIndex)
	{
		List<CombatDie> sortedList = new List<CombatDie>();
		bool itemInserted = false;
		for( int idx = 0; idx < Dice.Count; idx++ )
		{
			if(idx < startIndex)
			{
				sortedList.Add(Dice[idx]);
				continue;
			}
			
			itemInserted = false;
			
			for( int sortedIdx = startIndex; sortedIdx < sortedList.Count; sortedIdx++ )
			{
				if(Dice[idx].CompareTo(sortedList[sortedIdx]) <= 0)
				{
					sortedList.Insert(sortedIdx, Dice[idx]);
					itemInserted = true;
					break;
				}
			}
			
			if(!itemInserted)
				sortedList.Add(Dice[idx]);
		}
		
		Dice = sortedList;
	}

    // Static variables, helper functions, etc.
    public static Queue<DieResult> _debugDieResultsQueue = new Queue<DieResult>();
    /// <summary>
    /// The queue is static, so queued results are shared by every CombatResults and used in the
    /// order added.
    /// </summary>
    public static void DebugAddDieResult( DieResult debugResult )
    {
        _debugDieResultsQueue.Enqueue( debugResult );
    }
    
    public static void DebugClearDice() {
        _debugDieResultsQueue.Clear();
    }
    /// <summary>
    /// Needs a non-null Attacker. Only dice still Invalid get a face, so dice already set keep
    /// theirs; each takes the next queued debug result if there is one, else a random roll.
    /// </summary>
    public void RollUnrolledDice()
    {
		var unitChances = Attacker.GetCombatDieSymbolPercentages();
        
        foreach(var die in Dice)
        {
            if(die.Result == DieResult.Invalid)
            {
                if(_debugDieResultsQueue.Count > 0)
                    die.Result = _debugDieResultsQueue.Dequeue();
                else
                    die.RollRandom(unitChances);
            }
        }
    }
	
	/// <summary>
	/// The parameterless CombatDie starts Invalid, so these dice behave like blank ones until
	/// RollUnrolledDice rolls them.
	/// </summary>
	public void AddRandomDice(int numDice)
	{
		for( int idx = 0; idx < numDice; idx++ )
		{
			Dice.Add(new CombatDie());
		}
	}
	
	// Modifying facing contents
	public CombatDieWithEffects SetRevealEffectsForResults( CombatDie modResult, DieResult newSymbol, EffectType revealFx, EffectType bgFx )
	{
		// IndexOf matches by reference because CombatDie does not override Equals; the new die
		// takes the old one's slot, and a die not in the list makes the assignment throw.
		int index = Dice.IndexOf(modResult);
		var newData = new CombatDieWithEffects(newSymbol, revealFx, bgFx);
		Dice[index] = newData;
		
		return newData;
	}
	
	/// <summary>
	/// From startIndex on, every die that is not Lore becomes Miss, then only that tail is
	/// re-sorted.
	/// </summary>
	public void UpdateResultsForEndCombat(int startIndex)
	{
		
		// Update miss artwork for additional misses
		for( int idx = startIndex; idx < Dice.Count; idx++ )
		{
			if(Dice[idx].Result != DieResult.Lore)
			{
				Dice[idx].Result = DieResult.Miss;
			}
		}
		
		Sort(startIndex);
	}
	
	public void ChangeAllFaces( DieResult faceFrom, DieResult faceTo )
	{
		for( int idx = 0; idx < Dice.Count; idx++ )
		{
			if(Dice[idx].Result == faceFrom)
			{
				Dice[idx].Result = faceTo;
			}
		}
		
		Dice.Sort();
	}
	
	public void ReorderSymbolStartingAtIndex( DieResult symbol, int index )
	{
		// Pulls every die showing symbol out and reinserts them as one block at index, counted in
		// the shortened list, so index must not exceed that list's length.
		var diceToUpdate = Dice.FindAll(die => die.Result == symbol);
		Dice.RemoveAll(die => diceToUpdate.Contains(die));
		
		Dice.InsertRange(index, diceToUpdate);
	}
	
	public int GetDieFaceCount(DieResult faceToCount)
	{
		int count = 0;
		foreach( var die in Dice )
		{
			if(die.Result == faceToCount)
				count += 1;
		}
		
		return count;
	}
	
	public List<CombatDie> GetDiceWithFace(DieResult faceToFind)
	{
		var foundFaces = new List<CombatDie>();
		foreach( var die in Dice )
		{
			if(die.Result == faceToFind)
				foundFaces.Add(die);
		}
		
		return foundFaces;
	}
	
	public List<CombatDie> GetDiceWithFace(DieResult faceToFind, int startIndex)
	{
		var foundFaces = new List<CombatDie>();
		for(int i = startIndex; i < Dice.Count; i++)
		{
			var die = Dice[i];
			if(die.Result == faceToFind)
				foundFaces.Add(die);
		}
		
		return foundFaces;
	}
	
	/// <summary>
	/// Results are grouped in the order of facesToFind, and a face listed twice adds its dice
	/// twice.
	/// </summary>
	public List<CombatDie> GetDiceWithFaces(List<DieResult> facesToFind)
	{
		var foundFaces = new List<CombatDie>();
		foreach(var faceDR in facesToFind)
		{
			foundFaces.AddRange(GetDiceWithFace(faceDR));
		}

		return foundFaces;
	}
	
	public void Clear()
	{
		Dice.Clear();
	}
	
	/// <summary>
	/// True only when both units exist and neither unit's data marks it dead.
	/// </summary>
	public bool IsValid()
	{
		return _attacker != null && !_attacker.UnitData.IsDead && _defender != null && !_defender.UnitData.IsDead;
	}
}

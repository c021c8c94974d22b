using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/* 
    Really simple script to just keep a track of NPC's and move them randomly each turn 
*/

public class NPCWanderController : MonoBehaviour
{
    /// <summary>
    /// Single instance; a second component is destroyed in Awake and cannot replace this one.
    /// </summary>
    private static NPCWanderController      _instance;
    
    private List<UnitController>            _wanderNPCs;
    
    public static NPCWanderController       Instance
    {
        get
        {
            return _instance;
        }
    }
    
    private void Awake()
    {
        if(_instance != null && _instance != this)
        {
            Destroy(this);
            return;
        }

        _instance = this;        
    }

    /// <summary>
    /// The static slot is cleared only if this is the live instance, so destroying a duplicate
    /// leaves the real one in place.
    /// </summary>
    private void OnDestroy()
    {
        if(_wanderNPCs != null) { _wanderNPCs.Clear(); _wanderNPCs = null; }        
        if(_instance == this ) { _instance = null; }
    }
    
    public void AddWanderNPC(UnitController npcToAdd)
    {
        if(npcToAdd == null)
            return;
        
        if(_wanderNPCs == null)
            _wanderNPCs = new List<UnitController>();
        
        // A single add skips an NPC already in the list, but AddRange below allows duplicates, and
        // a duplicate NPC wanders once per entry.
        _wanderNPCs.AddUniqueItem(npcToAdd);
    }
    
    public void AddWanderNPCs(IEnumerable<UnitController> npcsToAdd)
    {
        // Count() walks the whole sequence for an IEnumerable that is not a collection.
        if(npcsToAdd == null || npcsToAdd.Count() == 0)
            return;
        
        if(_wanderNPCs == null)
            _wanderNPCs = new List<UnitController>();
                
        _wanderNPCs.AddRange(npcsToAdd);
    }
    
    /// <summary>
    /// NPCs move one after another, each move finishing before the next starts; null entries are
    /// skipped and never removed from the list.
    /// </summary>
    public IEnumerator CoroutineWanderNPCs()
    {
        // We have no NPC's so just return I guess  
        if(_wanderNPCs == null || _wanderNPCs.Count == 0)
            yield break;

        // The mover code bails if there's nothing in the search space, 
        // so I pass a copied version instead of just the board hexes        
        HashSet<HexController> searchSpace = new HashSet<HexController>(HexBoard.GetAllHexes());
        
        HashSet<HexController> potentialMoves = null;
        
        // The search space is built once before the loop, so later NPCs search the board as it was
        // before earlier NPCs moved.
        for(int i=0;i<_wanderNPCs.Count;i++)
        {
            if(_wanderNPCs[i] == null)
                continue;
            
            // Hardcode mvoe distance of 1. If this changes, just update the script and everything will work.
            // You really only need to use this for generic NPC's with pathing behavior 1
            potentialMoves = MovementLogic.GetPotentialMoveHexesForUnit(_wanderNPCs[i], _wanderNPCs[i].CurrentHex, 1);
            
            if(potentialMoves == null)
                continue;
            
            // Just a preemptive check to make sure we can not move
            if(potentialMoves.Contains(_wanderNPCs[i].CurrentHex))
                potentialMoves.Remove(_wanderNPCs[i].CurrentHex);
            
            if(potentialMoves.Count > 0)
            {
                yield return PersistentGameObject.Instance.StartCoroutine(_wanderNPCs[i].CoroutineMoveUnit(MovementLogic.GetPathFromHexToHex(_wanderNPCs[i].CurrentHex, potentialMoves.GetRandomElementFENVIBEX(), searchSpace, false)));
            }
        }
    }
    
    /// <summary>
    /// Returns null, not an empty list, when nothing matches or the collection is null.
    /// </summary>
    private static List<UnitController> GetNPCs(IList<UnitController> collection, UnitData.UnitType type)
    {
        if(collection == null)
            return null;
        
        List<UnitController>            foundEntries = null;
            
        for(int i=0;i<collection.Count;i++)
        {
            if(collection[i] == null)
                continue;

            if(collection[i].UnitData.UnitID == type)
            {
                if(foundEntries == null)
                    foundEntries = new List<UnitController>();
                    
                foundEntries.Add(collection[i]);   
            }
        }
        
        return foundEntries;
    }
    
}

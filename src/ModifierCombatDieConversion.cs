/*
 * Stores die-face conversion rules keyed by the starting face. Each rule has a cap on how often it
 * may fire and a running count, and the counts of capped rules can be zeroed between uses.
 */
using System.Collections.Generic;
using UnityEngine;

// A modifier that can turn a face of a die into another face.

public class ModifierCombatDieConversion : ModifierCombatBase 
{
  private class DieFaceConversion
  {
    public DieResult  ResultFace;
    public int        MaxConversionCount;
    public int        CurrentConversionCount;
  }

  // Map from starting face to converted face
  private Dictionary< DieResult, DieFaceConversion > _diceConversions;
	
  private const int           kConvertAllValue        = -1;

  public ModifierCombatDieConversion()
  {
  }

  public void AddConversion( DieResult startingFace, DieResult endingFace )
  {
    AddConversion( startingFace, endingFace, kConvertAllValue );
  }

  /// <summary>
  /// The dictionary is created on first use. The first rule added for a starting face wins, and
  /// later calls with the same face are ignored.
  /// </summary>
  public void AddConversion( DieResult startingFace, DieResult endingFace, int maxConversions )
  {
    if( _diceConversions == null )
    {
      _diceConversions = new Dictionary<DieResult, DieFaceConversion>();
    }

    if( !_diceConversions.ContainsKey( startingFace ) )
    {
      _diceConversions.Add( startingFace, new DieFaceConversion()
      {
        ResultFace              = endingFace,
        MaxConversionCount      = maxConversions
      } );
    }
  }

  public void ResetConversionCounts()
  {
    if( _diceConversions == null )
    {
      return;
    }

    foreach( var kvp in _diceConversions )
    {
      // Rules holding kConvertAllValue, which the two-argument AddConversion passes for an
      // uncapped rule, keep their count.
      if( kvp.Value.MaxConversionCount != kConvertAllValue )
      {
        kvp.Value.CurrentConversionCount = 0;
      }
    }
  }
}

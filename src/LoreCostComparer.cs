/*
 * Sorts lore cards by cost from lowest to highest, and returns -1 whenever either card is null.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class LoreCostComparer : IComparer<LoreCardBase>
{
    #region IComparer implementation
    public int Compare (LoreCardBase a, LoreCardBase b)
    {
        if(a == null || b == null)
            return -1;


        return a.Cost.CompareTo(b.Cost);
    }
    #endregion
}

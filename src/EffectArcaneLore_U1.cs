/*
 * Tints and hides orbs from a single array used for every player.
 */
using UnityEngine;

public class EffectArcaneLore_U1 : EffectBase 
{
    // Array containing the orbs
    public GameObject[] PlayerOrbs;

    /// <summary>
    /// playerId is not used; every orb in PlayerOrbs gets the color.
    /// </summary>
    public void InitializeColors( int playerId, Color playerColor )
    {
        SetEffectColor(PlayerOrbs, playerColor);
    }

    /// <summary>
    /// Hides the first orb still active in the hierarchy whatever playerId is; nothing happens when
    /// none are active.
    /// </summary>
    public void RemoveOrb(int playerId)
    {
        for (int i = 0; i < PlayerOrbs.Length; i++)
        {
            if (PlayerOrbs[i] != null && PlayerOrbs[i].activeInHierarchy)
            {
                PlayerOrbs[i].SetActive(false);
                break;
            }
        }
    }

    /// <summary>
    /// Every entry must be assigned, since each gets a new EffectColorTinter component.
    /// </summary>
    static void SetEffectColor(GameObject[] orbObjects, Color playerColor)
    {
        EffectColorTinter colorTinter = null;
        for(int i = 0; i < orbObjects.Length; i++)
        {            
            colorTinter = orbObjects[i].AddComponent<EffectColorTinter>();
            colorTinter.TintColor = playerColor; 
        }
    }
}

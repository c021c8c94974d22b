/*
 * Tints and hides orb objects for a per-player effect, with one orb array for player 0 and another
 * for any other player id.
 */
using UnityEngine;

public class EffectArcaneLore : EffectBase 
{
    // Array containing the orbs
    public GameObject[] Player0Orbs;
    public GameObject[] Player1Orbs;

    public void InitializeColors( int playerId, Color playerColor )
    {
        SetEffectColor(playerId == 0 ? Player0Orbs : Player1Orbs, playerColor);
    }

    /// <summary>
    /// Hides only the first orb still active in the hierarchy, in array order; with none active it
    /// does nothing.
    /// </summary>
    public void RemoveOrb(int playerId)
    {
        GameObject[] playerOrbs = (playerId == 0) ? Player0Orbs : Player1Orbs;
        for (int i = 0; i < playerOrbs.Length; i++)
        {
            if (playerOrbs[i] != null && playerOrbs[i].activeInHierarchy)
            {
                playerOrbs[i].SetActive(false);
                break;
            }
        }
    }

    /// <summary>
    /// Skips null entries; each call adds a new EffectColorTinter to every orb rather than reusing
    /// one.
    /// </summary>
    static void SetEffectColor(GameObject[] orbObjects, Color playerColor)
    {
        EffectColorTinter colorTinter = null;
        for(int i = 0; i < orbObjects.Length; i++)
        {
            if (orbObjects[i] == null)
            {
                Debug.Log("Something is off");
                continue;
            }
            
            colorTinter = orbObjects[i].AddComponent<EffectColorTinter>();
            colorTinter.TintColor = playerColor; 
        }
    }
}

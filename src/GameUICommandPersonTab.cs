/*
 * Shows or hides the active-state sprite of a tab; SpritePerson is not changed here.
 */
using UnityEngine;

public class GameUICommandPersonTab : MonoBehaviour
{
	// PUBLIC PROPERTIES
	public UISprite       SpriteActive;
	public UISprite       SpritePerson;
	
    public void SetTabActive(bool isActive)
    {
        SpriteActive.gameObject.SetActive(isActive);
    } 
}

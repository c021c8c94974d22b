/*
 * Toggles a nav button: white and clickable, or grey with its collider off.
 */
using UnityEngine;

public class HelpNavButton : MonoBehaviour 
{
	public UISprite SpriteBG;
	public Collider ColliderInteraction;
	
	public void SetButtonEnabled(bool isEnabled)
	{
		SpriteBG.color = isEnabled ? Color.white : Color.gray;
		ColliderInteraction.enabled = isEnabled;
	}
}

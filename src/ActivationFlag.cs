/*
 * Moves a flag holding one sprite on two renderers, and tells the camera script after each
 * reposition.
 */
using UnityEngine;

public class ActivationFlag : MonoBehaviour
{
	public SpriteRenderer SpriteTactical;
	public SpriteRenderer SpriteBattlefield;

	public CamLookAtAxis CamScript;

	public void SetSprite(Sprite newSprite)
	{
		SpriteTactical.sprite = newSprite;
		SpriteBattlefield.sprite = newSprite;
	}

	public void UpdateFlagPositioning(Vector3 newWorldPos)
	{
		transform.position = newWorldPos;

		CamScript.CameraMoved();
	}
}

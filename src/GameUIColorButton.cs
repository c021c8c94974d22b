/*
 * Shows a button pressed by revealing its colour sprite with white label text, and otherwise hides
 * the sprite with black text.
 */
using UnityEngine;

public class GameUIColorButton : MonoBehaviour
{
    public UILabel LblButton;
    public UISprite SpriteBG;
    public UISprite SpriteColor;

    private void Awake()
    {
        // Starts unpressed so the button begins in its released look.
        SetButtonActive(false);
    }

    public void SetButtonActive(bool isActive)
    {
        SpriteColor.gameObject.SetActive(isActive);
        LblButton.color = isActive ? Color.white : Color.black;
    }

    public void OnPress(bool isPressed)
    {
        SetButtonActive(isPressed);
    }

    public virtual void OnClick()
    {
    }
}

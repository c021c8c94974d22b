/*
 * A selectable icon button for one modifier source. LoadModel stores the source, activates the
 * button and shows its icon. SetSelected swaps the background and ring colours. OnTap raises
 * Tapped with the button itself and plays a UI sound.
 */
using UnityEngine;

public class GameUIUnitInfoButton : MonoBehaviour {

    #region Private Constants

    private static Color kColorBGNormal = new Color(0.203921569f, 0.380392157f, 0.819607843f);
    private static Color kColorBGSelected = new Color(0.972549f, 0.572549021f, 0f);
    private static Color kColorRingSelected = new Color(0.972549f, 0.572549021f, 0f);
    #endregion

    #region data
    public UISprite SpriteIcon;
    public UISprite SpriteBG;
    public UISprite SpriteRing;
    
    /// <summary>
    /// Starts as an empty delegate, so OnTap can invoke Tapped without a null check even when no
    /// listener is attached.
    /// </summary>
    public System.Action<GameUIUnitInfoButton> Tapped = delegate {};
    
    private IModifierSource _model;
    #endregion

    public IModifierSource Model {
        get{ return _model; }
    }

    #region Public Methods

    public void LoadModel(IModifierSource source){
        _model = source;
        gameObject.SetActive(true);
        SpriteIcon.spriteName = source.IconSpriteName;
    }

    public void SetSelected(bool isSelected){
        SpriteBG.color = isSelected ? kColorBGSelected : kColorBGNormal;
        SpriteRing.color = isSelected ? kColorRingSelected : Color.white;
    }

    #endregion

    #region Event Handlers
    public void OnTap(){
        Tapped(this);
        AudioController.Play(SoundHookID.UI_Button);
    }

    #endregion
}

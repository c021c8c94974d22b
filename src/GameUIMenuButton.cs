/*
 * Sidebar button for the in-game menu: LoadButton sets its label and stores a panel and a
 * callback, and a click passes both back, playing the click sound only when a callback is set.
 */
using UnityEngine;

public class GameUIMenuButton : GameUIColorButton
{
    public delegate void MenuButtonSelectDelegate(GameObject parentView, GameUIMenuButton button);

	void Awake()
	{
	}

    MenuButtonSelectDelegate _clickDel;
    GameObject _buttonView;

    public void LoadButton(string buttonName, GameObject parentView, MenuButtonSelectDelegate del)
    {
        LblButton.text = buttonName;
        _clickDel = del;
        _buttonView = parentView;
    }

    public override void OnClick()
    {
        if(_clickDel != null)
        {
            _clickDel(_buttonView, this);
            AudioController.Play(SoundHookID.UI_Button);
        }
    }
}

/*
 * Runs the PC video options panel. It has a fullscreen toggle that flips a local flag and swaps
 * the toggle's sprite, and a helper that fills the resolution popup from the screen's supported
 * resolutions.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Input for the Main Options dialog, when running in PC mode
/// </summary>
public class MenuOptionsPC : MonoBehaviour
{
    private const string kKeyScreenWidth        = "Screenmanager Resolution Width";
    private const string kKeyScreenHeight       = "Screenmanager Resolution Height";
    private const string kKeyFullscreen         = "Screenmanager Is Fullscreen mode";
	
	public UIPopupList      ListResolutions;
	public UIPopupList      ListAA;
    public UISprite         SpriteFullscreenToggle;

    /// <summary>
    /// Starts false whatever the current screen mode is; each ToggleFullscreen call inverts it.
    /// </summary>
    private bool            _isFullscreen = false;


    private void OnEnable()
    {
    }


    /// <summary>
    /// Toggle fullscreen mode
    /// </summary>
    public void ToggleFullscreen()
    {
        this._isFullscreen = !this._isFullscreen;
        // "ButtonConfirm" shows while the flag is on and "ButtonCancel" while it is off.
        this.SpriteFullscreenToggle.spriteName = this._isFullscreen ? "ButtonConfirm" : "ButtonCancel";
    }


    /// <summary>
    /// Save screen settings and apply
    /// </summary>
	public void ApplyVideoSettings()
    {
	}


    #region Resolutions & AA

    private void LoadSupportedResolutions()
    {
        // Each entry's text is Resolution.ToString() and its item data is the Resolution itself,
        // so the two lists stay index-aligned; an empty array leaves the popup with no items.
        Resolution[] resolutions = Screen.resolutions;
        List<string> resTexts = new List<string>();
        List<object> resData = new List<object>();

        foreach (Resolution res in resolutions)
        {
            resTexts.Add(res.ToString());
            resData.Add(res);
        }

        this.ListResolutions.items = resTexts;
        this.ListResolutions.itemData = resData;
    }

    private void LoadSupportedAA()
    {
    }

#endregion
}

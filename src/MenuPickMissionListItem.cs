using System;
using UnityEngine;

/// <summary>
/// One row of the mission list. Clicks on a locked mission are swallowed, so Clicked only fires for
/// unlocked entries.
/// </summary>
public class MenuPickMissionListItem : MonoBehaviour
{
    public static readonly Color kColorUnlocked = Color.white;
    public static readonly Color kColorLocked = new Color(0.37f, 0.37f, 0.37f, 1f);

    public UILabel LblName;

    private bool _isUnlocked;
    private Mission.TypeID _model;

    // For signaling to the parent that the user has clicked to make a selection.
    public System.Action<MenuPickMissionListItem> Clicked = delegate {};

    // ========================================================================
    // Getter and setter methods
    // ========================================================================

    public Mission.TypeID Model { get { return _model; } }

    // ========================================================================
    // Loading and unloading rountines
    // ========================================================================

    public void LoadModel(Mission.TypeID toLoadID, bool isUnlocked)
    {
        _model        = toLoadID;
        _isUnlocked = isUnlocked;

        LblName.text  = Mission.GetMissionTitle(_model);
        LblName.color = isUnlocked ? kColorUnlocked : kColorLocked;
    }

    /// <summary>
    /// Attach the selection sprite to this element as the currently selected
    /// element
    /// </summary>
    public void SetSelected(UISprite spriteSelection)
    {
        // Reparenting moves the single shared highlight sprite here, away from whichever item held
        // it before.
        spriteSelection.transform.parent = transform;
        spriteSelection.transform.localScale = Vector3.one;
        // Anchoring to the label makes the highlight follow the label's bounds, and the reset
        // applies that at once.
        spriteSelection.SetAnchor (LblName.gameObject);
        spriteSelection.ResetAndUpdateAnchors ();
    }

    void OnClick ()
    {
        // If the item is found to be locked then we just don't handle it in a
        //  meaningful way
        if (!_isUnlocked) return;

        // The parent is notified before the button sound plays.
        Clicked(this);
        AudioController.Play(SoundHookID.UI_MainMenu_Button);
    }
}

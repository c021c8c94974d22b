/*
 * Shows a turn banner for a player: it tints both side backgrounds with the player's colour, fills
 * the name and description labels, loads the faction sigil, slides the panel in and plays a
 * one-shot or looping clip. Showing runs as a coroutine that callers can start through
 * ShowNewPlayer or yield on directly, while hiding goes through HideDialog. A show counter shared
 * by both paths lets a newer showing cancel an older hide. A separate flag lets a caller wait
 * until OnSkipDialog is called.
 */
using UnityEngine;
using System.Collections;

public class GameUINewPlayerDialog : MonoBehaviour
{
    public UIPanel PanelBannerDialog;
    public UILabel LblRace;
    public UILabel LblTurn;
    public UITexture TextureSigil;
    
    public UITexture TextureLeftBG;
    public UITexture TextureRightBG;

    public TweenAlpha TweenVisible;
    public TweenPosition TweenSlideIn;

    public Animation DialogAnimation;

    private const string kClipDefault = "TurnBannerDialog";
    private const string kClipLoop = "TurnBannerDialogLoop";

    private const string kNewTurnKey = "UI_Dialog_NewPlayer_Turn";

    private bool _isHiding;
    private bool _isWaitingForInput;
    /// <summary>
    /// Incremented on each showing; CoroutineHideDialog compares it after its wait, so a hide
    /// started before a re-show does not deactivate the new banner.
    /// </summary>
    private int _showCount;
    
    
    private void OnDestroy()
    {
        if(TextureSigil != null)
            TextureSigil.ResourceWrapperUnload();
        if(TextureLeftBG != null)
            TextureLeftBG.ResourceWrapperUnload();
        if(TextureRightBG != null)
            TextureRightBG.ResourceWrapperUnload();
    }
    
    public void ShowNewPlayer(PlayerController player, bool loop)
    {
        ShowNewPlayer(player, loop, Localization.Get(kNewTurnKey));
    }
    
    public void ShowNewPlayer(PlayerController player, bool loop, string descriptionText)
    {
        // The object is activated first because Unity cannot start a coroutine on an inactive
        // object.
        gameObject.SetActive(true);
        StartCoroutine(CoroutineShowNewPlayer(player, loop, descriptionText));
    }

    public IEnumerator CoroutineShowNewPlayer(PlayerController player, bool loop)
    {
        return CoroutineShowNewPlayer(player, loop, Localization.Get(kNewTurnKey));
    }

    public IEnumerator CoroutineShowNewPlayer(PlayerController player, bool loop, string descriptionText)
    {
        // Clearing the hide flag here lets HideDialog start a new hide even when an older hide was
        // abandoned by the show-count check.
        _isHiding = false;
        _showCount++;
        var playerColor = player.Data.TintColor;
        TextureLeftBG.color = playerColor;
        TextureRightBG.color = playerColor;
        
        FENVIBEXTools.ResetPlayForward(TweenVisible);
        // The slide starts 1.3 panel widths along x, for example 1040 for an 800-wide panel.
        TweenSlideIn.from = new Vector3(PanelBannerDialog.width * 1.3f, 0f, 0f);
        TweenSlideIn.ResetToBeginning();
        AudioController.Play(SoundHookID.UI_Player_TurnBanner);
        yield return new WaitForEndOfFrame();
        if (GameController.Instance.IsCustomGame)
        {
            LblRace.text = string.Format("{0}'s", player.Data.PlayerName);
        }
        else
        {
            LblRace.text = player.Data.PlayerName;
        }
        LblTurn.text = descriptionText;
        yield return new WaitForEndOfFrame();
        // The sigil load is awaited so the panel does not slide in before its icon is set.
        yield return StartCoroutine(TextureSigil.CoroutineResourceWrapperLoad(player.Data.FactionIcon));
        FENVIBEXTools.ResetPlayForward(TweenSlideIn);
        if(loop)
        {
            DialogAnimation.Play(kClipLoop);
        }
        else
        {
            DialogAnimation.Play(kClipDefault);
        }
    }
    
    public void HideDialog()
    {
        if(gameObject.activeInHierarchy && !_isHiding)
        {
            _isHiding = true;
            StartCoroutine(CoroutineHideDialog());
        }
    }

    /// <summary>
    /// Polls every 0.1 s until OnSkipDialog clears the flag; the flag is set on entry, so a skip
    /// made before this coroutine starts is not kept.
    /// </summary>
    public IEnumerator CoroutineWaitForInput()
    {
        _isWaitingForInput = true;
        while (_isWaitingForInput)
            yield return new WaitForSeconds(.1f);
    }

    public void OnSkipDialog()
    {
        _isWaitingForInput = false;
    }
    
    IEnumerator CoroutineHideDialog()
    {
        int showCount = _showCount;
        // Only the looping clip is stopped and faded out here; a one-shot clip is left to play on
        // during the wait.
        if(DialogAnimation.IsPlaying(kClipLoop))
        {
            DialogAnimation.Stop();
            FENVIBEXTools.ResetPlayReverse(TweenVisible);
        }
        yield return new WaitForSeconds(2f);
        if (showCount != _showCount)
            yield break;
        // The object is deactivated after a fixed 2 s wait unless a new showing has started. The
        // flag is then cleared so the next hide is accepted.
        gameObject.SetActive(false);
        _isHiding = false;
    }
    
}

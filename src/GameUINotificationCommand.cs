/*
 * Shows a command card notification with an optional boss texture, then hides it after 5 s, or
 * earlier on HideCard, by playing a hide tween and calling Done.
 */
using System.Collections;
using UnityEngine;

public class GameUINotificationCommand : GameUINotificationBase
{
    public TweenScale TweenVisible;
    public TweenAlpha TweenHide;
    public GameUICommandCardView CommandView;
    public UITexture TextureBoss;

    private bool _isHiding;

    public void ShowCard(CommandCardBase cardToShow, Faction playingFaction)
    {
        Show();
        // Cancels a pending timed hide from an earlier card so it cannot close this one; the hide
        // tween is then forced back to its full value.
        StopAllCoroutines();
        TweenHide.enabled = false;
        TweenHide.value = 1f;
        _isHiding = false;
        TweenVisible.ResetPlayForward();
        CommandView.LoadCommandCard(cardToShow, true);
        LoadBossTexture();
        AudioController.Play(SoundHookID.UI_PaperSlide);
        StartCoroutine(CoroutineWaitPeriodAndHide());
    }
    
    public void HideCard()
    {
        if(_isHiding)
            return;
        StartCoroutine(CoroutineAnimateHide());
    }

    public override float GetNotificationHeight()
    {
        // The boss texture adds 20 units, so the height depends on whether LoadBossTexture
        // activated it.
        return TextureBoss.gameObject.activeInHierarchy ? 240 : 220;
    }

    public IEnumerator CoroutineWaitPeriodAndHide()
    {
        yield return new WaitForSeconds(5f);
        StartCoroutine(CoroutineAnimateHide());
    }

    void LoadBossTexture()
    {
        WinConditionBase win = GameController.Instance.CurrentMission.GetWinConditionForPlayerID(GameController.Instance.CurrentPlayer.Data.ID);
        // A null or empty texture name unloads and hides the boss texture instead of loading a
        // bare "Commands/" path.
        if (win.BossActivationTexture == null || win.BossActivationTexture == string.Empty)
        {
            TextureBoss.ResourceWrapperUnload();
            TextureBoss.gameObject.SetActive(false);
        }
        else
        {
            TextureBoss.gameObject.SetActive(true);
            TextureBoss.ResourceWrapperLoad("Commands/" + win.BossActivationTexture);
        }
    }

    IEnumerator CoroutineAnimateHide()
    {
        _isHiding = true;
        TweenHide.ResetToBeginning();
        yield return StartCoroutine(TweenHide.CoroutinePlayForward());
        Done();
    }
}

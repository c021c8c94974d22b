/*
 * Shows a lore card notification with a background, phase icon, picture, title and a player-side
 * or enemy-side description, and fades it out after 4 s unless autoDismiss is false. Hiding plays
 * the fade tween in reverse and then calls Done.
 */
using System.Collections;
using UnityEngine;

public class GameUINotificationLore : GameUINotificationBase
{
    public TweenAlpha TweenVisible;
    public UITexture TexBG;
    public UITexture TexLorePic;
    public UISprite SpritePhase;
    public UILabel LblNotificationText;
    public UILabel LblLoreTitle;
    public UILabel LblLoreDescription;

    private bool _isHiding;

    private void OnDestroy()
    {
        if(TexLorePic != null)
            TexLorePic.ResourceWrapperUnload();
        if(TexBG != null)
            TexBG.ResourceWrapperUnload();
    }
    

    public override float GetNotificationHeight()
    {
        return 220;
    }

    public void Show(LoreCardBase loreCard, string notification, bool isLocalPlayer, Faction bgFaction, bool autoDismiss = true)
    {
        Show();
        // Stops a pending auto-dismiss from an earlier showing so it cannot hide this one early.
        StopAllCoroutines();
        TweenVisible.PlayForward();

        LblNotificationText.text = notification;
        GameUILoreDialog.LoadLoreBGTexture(TexBG, bgFaction);
        SpritePhase.spriteName = loreCard.PhaseSpriteIcon;
        // The local player gets the player text for the card, and anyone else gets the enemy text.
        LblLoreDescription.text = isLocalPlayer ? LoreCardBase.GetPlayerLoreDescription(loreCard.ID) : LoreCardBase.GetEnemyLoreDescription(loreCard.ID);
        TexLorePic.ResourceWrapperLoad(LoreCardBase.GetLoreMediumImageResourcePath(loreCard.ID));
        LblLoreTitle.text = LoreCardBase.GetLoreName(loreCard.ID).ToLower();

        if(autoDismiss)
            StartCoroutine(CoroutineAutoDismissDialog(4f));
    }

    public void Hide()
    {
        // Ignored when inactive, since a coroutine cannot be started on an inactive object.
        if(_isHiding || !gameObject.activeInHierarchy)
            return;
        StartCoroutine(CoroutineHideDialog());
    }

    IEnumerator CoroutineAutoDismissDialog(float dur)
    {
        yield return new WaitForSeconds(dur);
        Hide();
    }

    IEnumerator CoroutineHideDialog()
    {
        yield return StartCoroutine(TweenVisible.CoroutinePlayReverse());
        Done();
    }
}

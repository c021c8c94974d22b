/*
 * Shows a single played command card in a pop-up with its large image, name and description.
 * Depending on the card kind, it then shows lane counts for a standard card, a forfeit label, or a
 * description area for a special card. Clicking or HideCard reverses the scale tween, raises
 * Dismissed and deactivates the dialog.
 */
using System;
using System.Collections;
using UnityEngine;

public class GameUICommandCardDialog : MonoBehaviour
{
    public UITexture TexBigImage;
    public UILabel LblTitle;
    public UILabel LblDescription;

    public GameObject LaneParent;
    public UISprite SpriteLeft, SpriteMid, SpriteRight;
    public UILabel LblLeft, LblMid, LblRight, LblForfeit;

    public UITexture TexDescriptionArea;
    public TweenScale TweenVisible;

    void OnDestroy()
    {
        if (TexBigImage != null)
        {
            UITextureResourceWrapper.ResourceWrapperUnload(TexBigImage);
        }
    }

    /// <summary>
    /// Raised after the hide tween finishes and before the dialog is deactivated.
    /// </summary>
    public Action Dismissed = delegate { };
    public void ShowCard(CommandCardBase cardPlayed)
    {
        gameObject.SetActive(true);

        UITextureResourceWrapper.ResourceWrapperLoad(TexBigImage, cardPlayed.BigImageResourcePath);
        LblTitle.text = CommandCardBase.GetLocalizedCCName(cardPlayed.TypeID);
        LblDescription.text = CommandCardBase.GetLocalizedCCDescription(cardPlayed.TypeID);

        if (cardPlayed.IsForfeited)
        {
            LoadForfeitedCard(cardPlayed);
        }
        else 
        {
            CommandCardStandard stdCard = cardPlayed as CommandCardStandard;
            if (stdCard != null)
            {
                LoadStandardCard(stdCard);
            }
            else
            {
                LoadSpecialCard(cardPlayed);
            }
        }

        TweenVisible.PlayForward();
    }

    public void HideCard()
    {
        OnClick();
    }

    public void OnClick()
    {
        // Restarting the hide stops any earlier one still running, so repeated clicks raise
        // Dismissed once.
        StopAllCoroutines();
        StartCoroutine(CoroutineHideDialog());
    }

    private IEnumerator CoroutineHideDialog()
    {
        yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(TweenVisible));
        this.Dismissed();
        gameObject.SetActive(false);
    }


    private void LoadForfeitedCard(CommandCardBase forfeitCard)
    {
        LaneParent.SetActive(false);
        // Clears the description set in ShowCard, leaving only the forfeit label.
        this.LblDescription.text = string.Empty;
        LblForfeit.gameObject.SetActive(true);
    }
    private void LoadStandardCard(CommandCardStandard stdCard)
    {
        LaneParent.SetActive(true);
        LblLeft.text    = stdCard.Left.ToString();
        // Each lane count is always written, but its sprite appears only when the count is
        // nonzero. For example, Left 0 and Middle 2 show "0" with the left sprite off and the
        // middle sprite on.
        SpriteLeft.gameObject.SetActive(stdCard.Left != 0);
        LblMid.text     = stdCard.Middle.ToString();
        SpriteMid.gameObject.SetActive(stdCard.Middle != 0);
        LblRight.text   = stdCard.Right.ToString();
        SpriteRight.gameObject.SetActive(stdCard.Right != 0);

        // LblForfeit is reset here, so it stays off even if an earlier card was forfeited.
        LblForfeit.gameObject.SetActive(false);
        TexDescriptionArea.gameObject.SetActive(false);
    }
    private void LoadSpecialCard(CommandCardBase specialCard)
    {
        // The description area is shown only for special cards; the standard path turns it off.
        TexDescriptionArea.gameObject.SetActive(true);
        LblForfeit.gameObject.SetActive(false);
        LaneParent.SetActive(false);
    }
}

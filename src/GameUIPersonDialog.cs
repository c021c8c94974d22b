/*
 * Shows an advisor portrait with a line of speech and fades it in; Hide fades it out and then
 * deactivates it.
 */
using System.Collections;
using UnityEngine;

public class GameUIPersonDialog : MonoBehaviour
{
    public TweenAlpha TweenVisible;
    public UITexture TexPerson;
    public UILabel LblDialogue;
    
    public void Show(string personType, string speech, Faction faction)
    {
        // The path joins the type and the faction, for example type Advisor and faction value F
        // give Campaign/Advisors/Advisor_F.
        TexPerson.ResourceWrapperLoad(string.Format("Campaign/Advisors/{0}_{1}", personType, faction));
        gameObject.SetActive(true);
        LblDialogue.text = speech;
        StopAllCoroutines();
        TweenVisible.ResetPlayForward();
    }

    public void Hide()
    {
        if(gameObject.activeInHierarchy)
            StartCoroutine(CoroutineHide());
    }

    IEnumerator CoroutineHide()
    {
        yield return StartCoroutine(TweenVisible.CoroutinePlayReverse());
        gameObject.SetActive(false);
    }
}

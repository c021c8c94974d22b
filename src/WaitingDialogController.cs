/*
 * Shows or hides a dialog by turning its GameObject on or off, first writing the given text into
 * its title and description labels.
 */
using UnityEngine;

public class WaitingDialogController : MonoBehaviour
{
    public TweenPosition TweenSlideIn;

    public UILabel LabelTitle;
    public UILabel LabelDescription;

    public TweenAlpha TweenScreenDarken;

    public void Show(string title, string description)
    {
        LabelTitle.text = title;
        LabelDescription.text = description;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// The title label keeps whatever text it last held.
    /// </summary>
    public void Show(string description)
    {
        LabelDescription.text = description;
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}

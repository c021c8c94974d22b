using UnityEngine;

/// <summary>
/// Child object on the 'Unit Evaluation' screen
/// </summary>
public class UITextSection : MonoBehaviour
{
    public UILabel LblTitle;
    public UILabel LblDescription;
    
    
    /// <summary>
    /// Fills one ability entry: title and description.
    /// </summary>
    public void LoadText(string title, string desc)
    {
        LblTitle.text = title;
        LblDescription.text = desc;
    }
}

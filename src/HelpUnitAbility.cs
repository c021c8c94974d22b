/*
 * Shows one unit ability on a help page. LoadHelpUnitAbility activates the slot and fills in the
 * icon, loaded under Help/AbilityIcons, and the description when each is present. Unload releases
 * the icon texture.
 */
using UnityEngine;
using System.Xml.Linq;
using System.Xml.XPath;

public class HelpUnitAbility : MonoBehaviour
{
    public UITexture TexIcon;
    public UILabel LblDescription;

    public void LoadHelpUnitAbility(XElement elementAbility)
    {
        gameObject.SetActive(true);

        XElement xmlIcon = elementAbility.Element("Icon");
        if (xmlIcon != null)
        {
            UITextureResourceWrapper.ResourceWrapperLoad(TexIcon, "Help/AbilityIcons/" + xmlIcon.Value);
        }

        xmlIcon = elementAbility.Element("Description");
        if (xmlIcon != null)
        {
            LblDescription.text = xmlIcon.Value;
        }
    }

    public void Unload()
    {
        UITextureResourceWrapper.ResourceWrapperUnload(TexIcon);
    }
}

/*
 * Fills a help page about one unit from an XML page element and empties it again on unload.
 * LoadPage reads the unit type from Image and uses it to set the circle icon and the localized
 * name. It passes each Ability child to the next HelpUnitAbility slot in order, sets the stats
 * text, hides the unused slots and re-lays out the table. UnloadPage releases every icon texture
 * and hides the page.
 */
using UnityEngine;
using System.Xml.Linq;
using System.Xml.XPath;

public class HelpTemplateUnit : MonoBehaviour, IHelpTemplate
{
    public UITexture TexUnitBig;
    public UILabel LblUnitName;
    public UILabel LblUnitStats;

    public UITable LayoutAbilities;
    public HelpUnitAbility[] Abilities;

    public HelpController.HelpTemplateType GetTemplateType()
    {
        return HelpController.HelpTemplateType.Unit;
    }

    public void LoadPage(XElement xmlPage)
    {
        gameObject.SetActive(true);

        // Get the Unit Image
        XElement xmlImage = xmlPage.Element("Image");
        // With no Image element the page stays active but nothing else is filled, so the stats and
        // ability slots keep whatever they held.
        if (xmlImage == null)
        {
            return;
        }

        UnitData.UnitType uType = UnitData.UnitTypeParseString(xmlImage.Value);
        UITextureResourceWrapper.ResourceWrapperLoad(TexUnitBig, UnitData.GetCircleIconResourceForUnitType(uType));
        LblUnitName.text = UnitData.GetLocalizedName(uType);

        XElement xmlAbilities = xmlPage.Element("Abilities");
        int abilityIndex = 0;
        if (xmlAbilities != null)
        {
            foreach (XElement xmlAbility in xmlAbilities.Elements("Ability"))
            {
                // Slots fill in document order, so the page must list no more Ability elements
                // than Abilities has entries, or the index runs past the array.
                Abilities[abilityIndex++].LoadHelpUnitAbility(xmlAbility);
            }
        }

        XElement xmlStats = xmlPage.Element("Stats");
        if (xmlStats != null)
        {
            LblUnitStats.text = HelpTemplateText.ParseStringForEscapeCharacters(xmlStats.Value);
        }

        // Hide any unfilled ability objects
        for (int i = abilityIndex; i < Abilities.Length; ++i)
        {
            Abilities[i].gameObject.SetActive(false);
        }

        LayoutAbilities.Reposition();
    }

    public void UnloadPage()
    {
        UITextureResourceWrapper.ResourceWrapperUnload(TexUnitBig);
        
        for (int i = 0; i < Abilities.Length; ++i)
        {
            Abilities[i].Unload();
        }

        gameObject.SetActive(false);
    }
}

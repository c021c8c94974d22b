/*
 * Help template for lore entries: LoadPage activates it and fills each part only when its element
 * exists, building the big image path from the Image value through TexPath and passing Stats and
 * Description through the escape parser. UnloadPage only hides the template.
 */
using UnityEngine;
using System.Xml.Linq;

public class HelpTemplateLore : MonoBehaviour, IHelpTemplate 
{
	public const string TexPath = "Lore/Big/{0}_Big";

	public UITexture TexLore;
	public UILabel LblLoreName;
	public UILabel LblLoreStats;
	public UILabel LblLoreDescription;

	public HelpController.HelpTemplateType GetTemplateType()
	{
		return HelpController.HelpTemplateType.Lore;
	}

	public void LoadPage(XElement xmlPage)
	{
		gameObject.SetActive(true);

		XElement curElement = xmlPage.Element("Image");
		if(curElement != null)
		{
			// Example: an Image value of Foo gives Lore/Big/Foo_Big.
			UITextureResourceWrapper.ResourceWrapperLoad(TexLore, string.Format(TexPath, curElement.Value));
		}
		
		// An absent element leaves whatever text the label held from an earlier page.
		curElement = xmlPage.Element("Name");
        if (curElement != null)
        {
            LblLoreName.text = curElement.Value;
        }
		
		curElement = xmlPage.Element("Stats");
        if (curElement != null)
        {
            LblLoreStats.text = HelpTemplateText.ParseStringForEscapeCharacters(curElement.Value);
        }
		
		curElement = xmlPage.Element("Description");
        if (curElement != null)
        {
            LblLoreDescription.text = HelpTemplateText.ParseStringForEscapeCharacters(curElement.Value);
        }
	}

	public void UnloadPage()
	{
		gameObject.SetActive(false);
	}
}

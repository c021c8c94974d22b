/*
 * Help template showing an image above text: LoadPage activates it, loads the Image element's
 * value from the Help resource folder with optional width and height attributes, fills the label
 * from MainText and moves the label below the texture. UnloadPage releases the texture and hides
 * the template.
 */
using UnityEngine;
using System.Xml.Linq;

public class HelpTemplateImageText : MonoBehaviour, IHelpTemplate 
{	
	public const string kMainTexture = "Image";
	public const string kMainText = "MainText";
	public const string kHelpResourcePath = "Help/";

	public UITexture TexMain;
	public UILabel LblMain;

	public HelpController.HelpTemplateType GetTemplateType() 
	{ 
		return HelpController.HelpTemplateType.ImageText; 
	}

	public void LoadPage(XElement xmlPage)
	{
		gameObject.SetActive(true);
		
		XElement curElement = xmlPage.Element(kMainTexture);
		if(curElement != null)
		{
			UITextureResourceWrapper.ResourceWrapperLoad(TexMain, kHelpResourcePath + curElement.Value);
			
			// Reused for both attributes; an unparsable value leaves that texture dimension
			// unchanged.
			int width = 0;
			XAttribute curAttribute = curElement.Attribute("width");
			if(curAttribute != null && int.TryParse(curAttribute.Value, out width))
				TexMain.width = width;
			
			curAttribute = curElement.Attribute("height");
			if(curAttribute != null && int.TryParse(curAttribute.Value, out width))
				TexMain.height = width;
		}
		
		curElement = xmlPage.Element(kMainText);
		if(curElement != null)
		{
			LblMain.text = HelpTemplateText.ParseStringForEscapeCharacters(curElement.Value);
		}
		
		Vector3 newPos = LblMain.transform.localPosition;
		// Example: a texture 200 high puts the label at y = -220.
		newPos.y = -TexMain.height - 20;
		LblMain.transform.localPosition = newPos;
	}

	public void UnloadPage()
	{
		UITextureResourceWrapper.ResourceWrapperUnload(TexMain);
		gameObject.SetActive(false);
	}
}

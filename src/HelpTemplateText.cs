/*
 * Plain text help template, also the one HelpController falls back to for untyped pages; LoadPage
 * shows the MainText element after escape parsing and UnloadPage hides it.
 */
using UnityEngine;
using System.Xml.Linq;

public class HelpTemplateText : MonoBehaviour, IHelpTemplate 
{
	public const string kMainTextElement = "MainText";
	
	public UILabel LblMainText;

	public HelpController.HelpTemplateType GetTemplateType() 
	{
		return HelpController.HelpTemplateType.Text;
	}

	public void LoadPage(XElement xmlPage)
	{
		gameObject.SetActive(true);
        if (xmlPage == null)
        {
            LblMainText.text = "NULL PAGE";
            return;
        }

        XElement mainTextElement = xmlPage.Element(kMainTextElement);
        if (mainTextElement != null)
        {
            LblMainText.text = ParseStringForEscapeCharacters(mainTextElement.Value);
        }
	}

	public void UnloadPage()
	{
		gameObject.SetActive(false);
	}
	
	public static string ParseStringForEscapeCharacters(string rawString)
	{
        string results = rawString; 
		 
		// Turns literal backslash-t and backslash-n sequences from the XML into an NGUI [-] marker
		// plus two spaces and a real newline.
		results = results.Replace(@"\t", "[-]  ");
		results = results.Replace(@"\n", "\n");
		
		return results;
	}
}

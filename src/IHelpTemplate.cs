using System.Xml.Linq;

/**
 * An interface for a UI element that is in charge of displaying a Help page in game.  You can then use this
 * interface when instantiating pages, to handle common logic for specific types of pages.
 * 
 * For example, you can have a basic help page that just loads the text panel from XML and has the appropriate
 * logic for dealing with page navigation and displaying the text, and then a specialized page that renders
 * some extra graphics.
 */
public interface IHelpTemplate
{
    /// <summary>
    /// Lets callers tell template kinds apart through the interface, using the enum nested in
    /// HelpController.
    /// </summary>
    HelpController.HelpTemplateType GetTemplateType();
    /// <summary>
    /// Receives a single XML page element to display.
    /// </summary>
    void LoadPage(XElement xmlPage);
    void UnloadPage();
}

/*
 * Runs the in-game help guide: Start loads the guide XML, caches each Page element by its id,
 * hooks every topic button, opens the Home page and, while the guide is open, disables game input,
 * halves music volume and notifies every registered HelpDisabler. Topic clicks move the highlight
 * sprite and load the page into the template chosen by the page's type attribute, unloading the
 * previous one. CloseButton restores input, time scale, music volume and disablers, then destroys
 * the object, and OnDestroy unloads the page and drops the cached XML and click handlers.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Linq;

public class HelpController : MonoBehaviour 
{
    private const string kHelpGuideXMLResource = "Data/HelpGuide";
	public const string kHelpGuideImagePath = "Help/";

	/// <summary>
	/// Static so other code can check whether a guide is open without a reference; set at the end
	/// of Start and cleared in CloseButton.
	/// </summary>
	public static bool IsVisible = false;
	
	public enum HelpTemplateType
	{
		Text,
		ImageText,
		Unit,
		Lore,
	}
	
	public HelpTemplateText TemplateText;
	public HelpTemplateImageText TemplateImageText;
	public HelpTemplateLore TemplateLore;
	public HelpTemplateUnit TemplateUnit;
	public UISprite SpriteTopicHighlight;
	public UITable LayoutTopics;
	public UIScrollView ScrollTopics;
	public UIScrollView PanelContentScroll;
	public UILabel LblHelpTopicPath;
	
	private IHelpTemplate _curPage;
	private string _curPageID;
	/// <summary>
	/// Input state from before the guide opened, restored by CloseButton; stays true when no
	/// InteractionManager exists.
	/// </summary>
	private bool _interactionEnabled = true;
	/// <summary>
	/// Page elements keyed by their id attribute, filled by CachePageElements.
	/// </summary>
	private Dictionary<string, XElement> _xmlPages = new Dictionary<string, XElement>();
	private float _prevMusicVolume;
	
	private HashSet<GameObject> _expandedTopics;
	
	/// <summary>
	/// Shared by all guides; HelpDisabler instances add themselves in Start and remove themselves
	/// in OnDestroy.
	/// </summary>
	private static List<HelpDisabler> _helpDisablers = new List<HelpDisabler>();

    public void Start()
    {
        XElement head = FENVIBEXTools.GetXElementFromAsset(kHelpGuideXMLResource);
        if (head == null)
        {
            DebugBehaviour.LogError("Unable to load help guide XML at : " + kHelpGuideXMLResource);
            // Returns before input is disabled or IsVisible is set, so a missing XML leaves the
            // game state untouched.
            return;
        }

        // disable game
		if(InteractionManager.Instance != null)
		{
			// Remembered first so closing restores the previous state rather than forcing input
			// on.
			_interactionEnabled = InteractionManager.Instance.GetInputEnabled();
			InteractionManager.Instance.SetInputEnabled(false);	
		}
		
		// toggle off children that shouldn't be activated at start
		SpriteTopicHighlight.gameObject.SetActive(false);

        CachePageElements(head.Element("HelpPages"));
		RegisterTopicClicks();
		LoadHomePage();
		
		NotifyDisablersStart();
		
		ScrollTopics.ResetPosition();

		AudioController AC = AudioController.Instance;
		if(AC != null)
		{
			_prevMusicVolume = AC.MusicVolume;
			// Example: a volume of 0.8 becomes 0.4 while the guide is open, and CloseButton puts
			// back 0.8.
			AC.MusicVolume = (_prevMusicVolume * 0.5f);
		}
		
		IsVisible = true;
    }
	
	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			CloseButton();
		}
	}

	
	private void OnDestroy()
	{		
        if (_curPage != null)
        {
            _curPage.UnloadPage();
            _curPage = null;
            _curPageID = null;
        }

        if (_xmlPages != null)
        {
            _xmlPages.Clear();
            _xmlPages = null;
        }

        if (_expandedTopics != null)
        {
            _expandedTopics.Clear();
            _expandedTopics = null;
        }

        UnregisterTopicClicks();
        PersistentGameObject.WaitAndCleanRAM(0.1f);
    }
	
	public void LoadHelpPageForContentID(string helpPageID)
	{	
		// Return if unchanged, otherwise unload current
		if(_curPageID == helpPageID)
		{
			return;
		}
		else if(!_xmlPages.ContainsKey(helpPageID))
		{
			DebugBehaviour.LogWarning("Unable to locate help page for id: " + helpPageID);
			return;
		}
		
		if(_curPage != null)
		{
			_curPage.UnloadPage();
		}
		
		// Load new page content into template
		XElement newPage = _xmlPages[helpPageID];
		_curPage = GetTemplateTypeForContentPage(newPage);
		_curPage.LoadPage(newPage);
		_curPageID = helpPageID;
		
		// Reset scrolling panel
		PanelContentScroll.ResetPosition();
	}
	
	public void ToggleTopicExpand(GameObject topicToToggle)
	{
		// Created lazily; the set only records which topics are open and picks the matching slide
		// sound.
		if(_expandedTopics == null)
		{
			_expandedTopics = new HashSet<GameObject>();
		}
		
		if(_expandedTopics.Contains(topicToToggle))
		{
			_expandedTopics.Remove(topicToToggle);
	
			AudioController.Play(SoundHookID.UI_MenuSlideOut);
		}
		else
		{
			_expandedTopics.Add(topicToToggle);

			AudioController.Play(SoundHookID.UI_MenuSlideIn);
		}
	}
	
	public void CloseButton()
	{
		if(InteractionManager.Instance != null)
		{
			InteractionManager.Instance.SetInputEnabled(_interactionEnabled);
		}
		
		Time.timeScale = 1;		
		NotifyDisablersEnd();
		
		AudioController AC = AudioController.Instance;
		if(AC != null)
		{
			AC.MusicVolume = _prevMusicVolume;
		}
		
		IsVisible = false;
		
		AudioController.Play(SoundHookID.UI_MainMenu_Button);
		Destroy(this.gameObject);
	}
	
	public static void AddDisabler(HelpDisabler toAdd)
	{
		FENVIBEXTools.AddUniqueItem(_helpDisablers, toAdd);
	}
	
	public static void RemoveDisabler(HelpDisabler toRemove)
	{
		_helpDisablers.Remove(toRemove);
	}

	private void LoadHomePage()
	{
		LoadHelpPageForContentID("Home");
	}
	
	private void CachePageElements(XElement guideParent)
	{
		_xmlPages.Clear();
		
		XAttribute curAttribute = null;
		foreach(XElement curPage in guideParent.Elements("Page"))
		{
			curAttribute = curPage.Attribute("id");
			// Pages without an id are skipped, so they can never be opened.
			if(curAttribute == null)
			{
				DebugBehaviour.LogWarning("Unable to find attribute for page: " + curPage);
				continue;
			}
			
			// A second page with the same id makes Dictionary.Add throw, so ids in the XML must be
			// unique.
			_xmlPages.Add(curAttribute.Value, curPage);
		}
	}
	
	private IHelpTemplate GetTemplateTypeForContentPage(XElement content)
	{
		// A null page, a missing type attribute or any unrecognised type all fall back to the
		// plain text template.
		if(content == null)
		{
			return TemplateText;
		}
		
		XAttribute attribute = content.Attribute("type");
		if(attribute == null)
		{
			return TemplateText;
		}
		
		// Check the template in the XML, currently we only have 4 templates, but this system is 
		// designed to scale linearly as long as there is a template tied to a string id in the XML
		switch(attribute.Value)
		{
		case "ImageText":
			return TemplateImageText;
		case "Lore":
			return TemplateLore;
		case "Unit":
			return TemplateUnit;
		default:
			return TemplateText;
		}
	}
	
	private void RegisterTopicClicks()
	{
		HelpTopicButton[] topicButtons = LayoutTopics.GetComponentsInChildren<HelpTopicButton>(true);
		for(int i = 0; i < topicButtons.Length; ++i)
		{
			// Removing before adding keeps a button from getting a second handler if registration
			// runs again.
			topicButtons[i].Clicked -= OnHelpTopicClicked;
			topicButtons[i].Clicked += OnHelpTopicClicked;
		}
	}
	
	private void UnregisterTopicClicks()
	{
		HelpTopicButton[] topicButtons = LayoutTopics.GetComponentsInChildren<HelpTopicButton>(true);
		for(int i = 0; i < topicButtons.Length; ++i)
		{
			topicButtons[i].Clicked -= OnHelpTopicClicked;
		}
	}
	
	private void OnHelpTopicClicked(HelpTopicButton clickedTopic)
	{		
		HighlightTopic(clickedTopic);
		LoadHelpPageForContentID(clickedTopic.PageID);
	}
	
	private void HighlightTopic(HelpTopicButton clickedTopic)
	{	
		// highlight the sprite on the clicked topic so that the player knows which page they are on
		SpriteTopicHighlight.gameObject.SetActive(true);
		// Reparented so the highlight follows the clicked topic; local scale is reset because
		// reparenting keeps the world scale.
		SpriteTopicHighlight.transform.parent = clickedTopic.transform;
		SpriteTopicHighlight.transform.localScale = Vector3.one;
		SpriteTopicHighlight.SetAnchor(clickedTopic.LblTopicName.gameObject);
		SpriteTopicHighlight.ResetAndUpdateAnchors();
	}
	
	private static void NotifyDisablersStart()
	{
		for(int i = 0; i < _helpDisablers.Count; ++i)
		{
			_helpDisablers[i].HelpGuideStart();
		}
	}
	
	private static void NotifyDisablersEnd()
	{
		for(int i = 0; i < _helpDisablers.Count; ++i)
		{
			_helpDisablers[i].HelpGuideEnd();
		}
	}
}

// The engine player's part: the first scene, the scene hook, the prefabs, and the buttons typed on the console.
using System;
using System.Reflection;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.StandIn;

/// <summary>
/// Starts the game: sets the engine's scene and prefab hooks and builds the title scene. Which objects a
/// scene holds comes from how the code finds them (tags, Instance look-ups, GetComponent on known objects).
/// </summary>
public static class GameHost
{
	public const string kFirstScene = "TitleScreen";

	public static void Start()
	{
		Engine.SceneLoader = BuildScene;
		Engine.PrefabBuilder = EditorData.Build;
		BuildScene(kFirstScene);
	}

	/// <summary>Builds the named scene's objects (the engine has already removed the old scene's).</summary>
	public static void BuildScene(string name)
	{
		SceneBuilder scene = new SceneBuilder(false);
		switch (name)
		{
			case kFirstScene:
				scene.Add("PersistentGO", PersistentGameObject.kTag, typeof(PersistentGameObject), typeof(LevelLoader),
					typeof(TransitionController), typeof(AudioController));
				scene.Add("IAPManager", "IAPManager", typeof(IAPManagerDebug));
				scene.Add("MatchmakingService", null, typeof(MatchmakingServiceFactory));
				scene.Add("MainMenu", null, typeof(MainMenuController), typeof(CheckOnlineVersion));
				break;
			case "Cutscene":
				scene.Add("Cutscene", null, typeof(CutsceneController));
				break;
			case "MapRoom":
				// The campaign map: the interface's camera, its controller and a map location for each campaign mission.
				scene.Add("Camera", null, typeof(Camera), typeof(UICamera));
				GameObject map = scene.Add("CampaignController", null, typeof(CampaignController));
				foreach (Mission.TypeID mission in Enum.GetValues(typeof(Mission.TypeID)))
				{
					if (mission.ToString().StartsWith("Campaign"))
					{
						scene.AddChild(map, mission.ToString(), typeof(CampaignMapLocation)).GetComponent<CampaignMapLocation>().MissionID = mission;
					}
				}
				break;
			case "Help":
				// The guide, and under its topic list a topic button for each page of the guide (named by its id).
				GameObject guide = scene.Add("HelpGuide", null, typeof(HelpController));
				GameObject topics = scene.AddChild(guide, "LayoutTopics", typeof(UITable));
				guide.GetComponent<HelpController>().LayoutTopics = topics.GetComponent<UITable>();
				foreach (XElement page in FENVIBEXTools.GetXElementFromAsset("Data/HelpGuide").Element("HelpPages").Elements("Page"))
				{
					string id = (string)page.Attribute("id");
					scene.AddChild(topics, id, typeof(HelpTopicButton)).GetComponent<HelpTopicButton>().PageID = id;
				}
				break;
			default:
				// A battle map: the board the editor built from the map's data, and the battle's managers.
				XElement board = FENVIBEXTools.GetXElementFromAsset("Data/Maps/" + name);
				if (board == null)
				{
					Debug.LogError("No scene named " + name + ".");
					return;
				}
				HexBoardFactory.CreateBoard(board);
				scene.Add("GameController", EffectFactory.kTag, typeof(GameController));
				scene.Add("InteractionManager", null, typeof(InteractionManager));
				scene.Add("UnitManager", UnitManager.kTag, typeof(UnitManager));
				scene.Add("UIManager", GameUIManager.kTag, typeof(GameUIManager));
				scene.Add("Anchor2D", "Effect2D", typeof(Anchor2DController));
				scene.Add("CameraController", null, typeof(CameraController));
				scene.Add("NetworkMessageController", null, typeof(NetworkMessageController));
				break;
		}
		scene.Finish();
	}

	/// <summary>
	/// Calls "Component.Method" on the scene's active component of that class (or base class), as the button
	/// the editor wired to it would; parameters with defaults take them. "Component.Method Name" picks the
	/// component on (or under) the object of that name, for buttons of which there are many (units, hexes);
	/// "Component.Method #N" the Nth of them in the scene's order (a list's buttons).
	/// </summary>
	public static void Call(string line)
	{
		line = line.Trim();
		int space = line.IndexOf(' ');
		string objectName = space > 0 ? line.Substring(space + 1).Trim() : null;
		line = space > 0 ? line.Substring(0, space) : line;
		int dot = line.LastIndexOf('.');
		if (dot <= 0)
		{
			if (line.Length > 0)
			{
				Debug.LogWarning("Type Component.Method [object name], e.g. MainMenuController.ShowOptions.");
			}
			return;
		}
		string typeName = line.Substring(0, dot);
		string methodName = line.Substring(dot + 1);
		int nth;
		if (objectName == null || !objectName.StartsWith("#") || !int.TryParse(objectName.Substring(1), out nth))
		{
			nth = 1;
		}
		else
		{
			objectName = null;
		}
		foreach (MonoBehaviour target in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
		{
			if (objectName != null && !Named(target.transform, objectName))
			{
				continue;
			}
			for (Type t = target.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			{
				if (t.Name != typeName || --nth > 0)
				{
					continue;
				}
				// NGUI sends its events (OnClick, OnPress …) by name, private handlers included.
				foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					ParameterInfo[] ps = m.GetParameters();
					if (m.Name == methodName && (m.IsPublic || m.Name.StartsWith("On")) && Array.TrueForAll(ps, p => p.HasDefaultValue))
					{
						try
						{
							m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, Array.ConvertAll(ps, p => p.DefaultValue), null);
						}
						catch (Exception e)
						{
							Debug.LogException(e);
						}
						return;
					}
				}
				Debug.LogWarning(typeName + " has no method " + methodName + " without arguments that a button calls.");
				return;
			}
		}
		Debug.LogWarning("No active " + typeName + (objectName != null ? " on " + objectName : "") + " in the scene.");
	}

	/// <summary>The object or one it belongs to has the name (a hex's tap target is a child of the hex).</summary>
	static bool Named(Transform t, string name)
	{
		for (; t != null; t = t.parent)
		{
			if (t.name == name)
			{
				return true;
			}
		}
		return false;
	}
}

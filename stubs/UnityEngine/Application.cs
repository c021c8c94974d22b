// Stand-in for the Unity engine (UnityEngine): the running application. Scene loads go through the host's
// hook (UnityEngine.StandIn.Engine.SceneLoader) over the next frames; Quit only raises a flag the host reads.
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public enum ThreadPriority
	{
		Low = 0
	}

	public sealed class Application
	{
		static ThreadPriority s_backgroundLoadingPriority;

		/// <summary>A folder the program may keep files in (set by the host through Engine.PersistentDataPath).</summary>
		public static string persistentDataPath
		{
			get
			{
				string path = Engine.PersistentDataPath;
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static string streamingAssetsPath { get { return Path.Combine(System.AppContext.BaseDirectory, "StreamingAssets"); } }

		public static string loadedLevelName { get { return Engine.s_loadedLevelName; } }

		public static ThreadPriority backgroundLoadingPriority
		{
			get { return s_backgroundLoadingPriority; }
			set { s_backgroundLoadingPriority = value; }
		}

		/// <summary>Replaces the scene with the named one over the next frames.</summary>
		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			return Engine.QueueLoad(levelName, false);
		}

		/// <summary>Adds the named scene's objects to the scene over the next frames.</summary>
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			return Engine.QueueLoad(levelName, true);
		}

		/// <summary>Asks the host to stop; PlayerPrefs are saved, as the engine does on quitting.</summary>
		public static void Quit()
		{
			PlayerPrefs.Save();
			Engine.QuitRequested = true;
		}

		/// <summary>There is no browser here: the address is logged.</summary>
		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}
	}
}

// Stand-in for the Unity engine (UnityEngine): the player's part, for the host and the tests. The host drives
// the frame loop (Step/Run), sets the scene hook that Application.LoadLevel* goes through and, if it likes,
// a prefab builder for Resources.Load<GameObject>, the folders, and the input. Nothing here exists in Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine.StandIn
{
	public static class Engine
	{
		#region Host settings and hooks

		/// <summary>Builds the named scene's objects; called by Application.LoadLevel* after the old scene is gone.</summary>
		public static Action<string> SceneLoader;

		/// <summary>Builds the prefab at a Resources path (Resources.Load&lt;GameObject&gt;), or returns null for a blank one.
		/// Objects made while it runs are assets: not in the scene, no callbacks.</summary>
		public static Func<string, GameObject> PrefabBuilder;

		static string s_resourcesRoot;
		static string s_persistentDataPath;

		/// <summary>The folder Resources.Load reads from; by default Resources/ next to the program.</summary>
		public static string ResourcesRoot
		{
			get { return s_resourcesRoot ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
			set { s_resourcesRoot = value; }
		}

		/// <summary>Application.persistentDataPath (PlayerPrefs live there); by default PersistentData/ next to the program.</summary>
		public static string PersistentDataPath
		{
			get { return s_persistentDataPath ?? Path.Combine(AppContext.BaseDirectory, "PersistentData"); }
			set { s_persistentDataPath = value; }
		}

		/// <summary>Application.Quit was called.</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>Where Debug.Log* lines are written (Console by default; null for none).</summary>
		public static TextWriter LogWriter = Console.Out;

		/// <summary>Raised for every Debug.Log* message.</summary>
		public static event Action<LogType, string> Logged;

		#endregion

		#region Input

		/// <summary>Holds a key down (true) or lets it go (false); Input.GetKeyDown is true for it in the next frame.</summary>
		public static void SetKey(KeyCode key, bool held)
		{
			Input.SetKey(key, held);
		}

		/// <summary>Sets what Input.GetAxis returns for an axis until changed.</summary>
		public static void SetAxis(string axisName, float value)
		{
			Input.SetAxis(axisName, value);
		}

		/// <summary>Sets the touches Input reports until changed.</summary>
		public static void SetTouches(params Touch[] touches)
		{
			Input.SetTouches(touches);
		}

		/// <summary>Sets Screen.width and Screen.height (1024x768 by default).</summary>
		public static void SetScreenSize(int width, int height)
		{
			Screen.SetSize(width, height);
		}

		#endregion

		#region Frame loop

		/// <summary>One frame: Start of new behaviours, FixedUpdate, Update, coroutines, LateUpdate, end-of-frame
		/// coroutines, pending destroys, pending scene loads.</summary>
		public static void Step(float deltaTime)
		{
			Time.BeginFrame(deltaTime);
			s_behaviours.RemoveAll(b => b._destroyed);
			RunStarts();
			RunFixedUpdates();
			RunCallback("Update");
			CoroutineScheduler.RunFrame();
			RunCallback("LateUpdate");
			CoroutineScheduler.RunEndOfFrame();
			RunDestroys();
			RunSceneLoads();
			Input.EndFrame();
		}

		public static void Run(int frames, float deltaTime)
		{
			for (int i = 0; i < frames; i++)
			{
				Step(deltaTime);
			}
		}

		/// <summary>Destroys every object and clears the engine's static state (time, PlayerPrefs in memory, input,
		/// hooks, folders), for a fresh start between tests.</summary>
		public static void Reset()
		{
			foreach (GameObject go in s_scene.ToArray())
			{
				if (!go._destroyed && go._transform._parent == null)
				{
					DestroyNow(go);
				}
			}
			s_scene.Clear();
			s_behaviours.Clear();
			s_pendingStart.Clear();
			s_pendingDestroy.Clear();
			s_pendingLoads.Clear();
			CoroutineScheduler.Clear();
			Resources.Clear();
			PlayerPrefs.Clear();
			Input.Clear();
			Time.Reset();
			Screen.Reset();
			s_loadedLevelName = string.Empty;
			s_fixedTime = 0f;
			QuitRequested = false;
			SceneLoader = null;
			PrefabBuilder = null;
			s_resourcesRoot = null;
			s_persistentDataPath = null;
		}

		static void RunStarts()
		{
			while (s_pendingStart.Count > 0)
			{
				MonoBehaviour[] batch = s_pendingStart.ToArray();
				s_pendingStart.Clear();
				foreach (MonoBehaviour b in batch)
				{
					if (!b._destroyed && b._enabledNotified && !b._started)
					{
						b._started = true;
						Messages.Call(b, "Start");
					}
				}
			}
		}

		static float s_fixedTime;

		/// <summary>The most game time one frame's FixedUpdates catch up on, as in the engine.</summary>
		const float kMaximumDeltaTime = 1f / 3f;

		/// <summary>FixedUpdate at the fixed time step, as many times as the frame's time covers.</summary>
		static void RunFixedUpdates()
		{
			s_fixedTime = Math.Max(s_fixedTime, Time.time - kMaximumDeltaTime);
			while (s_fixedTime + Time.fixedDeltaTime <= Time.time)
			{
				s_fixedTime += Time.fixedDeltaTime;
				Time.s_inFixedUpdate = true;
				try
				{
					RunCallback("FixedUpdate");
				}
				finally
				{
					Time.s_inFixedUpdate = false;
				}
			}
		}

		static void RunCallback(string message)
		{
			foreach (MonoBehaviour b in s_behaviours.ToArray())
			{
				if (!b._destroyed && b._started && b._enabledNotified)
				{
					Messages.Call(b, message);
				}
			}
		}

		#endregion

		#region Scene objects

		static readonly List<GameObject> s_scene = new List<GameObject>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> s_pendingStart = new List<MonoBehaviour>();
		static int s_buildingAssets;

		/// <summary>Runs an action during which new game objects are assets (not in the scene, no callbacks).</summary>
		internal static T BuildAsset<T>(Func<T> build)
		{
			s_buildingAssets++;
			try
			{
				return build();
			}
			finally
			{
				s_buildingAssets--;
			}
		}

		internal static IEnumerable<GameObject> SceneObjects()
		{
			return s_scene.ToArray();
		}

		/// <summary>Puts a new object (and its children, when cloned) into the scene, or marks it an asset.</summary>
		internal static void Register(GameObject go)
		{
			go._isAsset = s_buildingAssets > 0;
			if (!go._isAsset)
			{
				go._inScene = true;
				s_scene.Add(go);
				foreach (Component c in go._components)
				{
					if (c is MonoBehaviour)
					{
						s_behaviours.Add((MonoBehaviour)c);
					}
				}
			}
			foreach (Transform child in go._transform._children)
			{
				Register(child._gameObject);
			}
		}

		internal static Object[] FindObjects(Type type, bool firstOnly)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in s_scene)
			{
				if (go._destroyed || !go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					found.Add(go);
				}
				foreach (Component c in go._components)
				{
					if (!c._destroyed && type.IsInstanceOfType(c))
					{
						found.Add(c);
					}
				}
				if (firstOnly && found.Count > 0)
				{
					break;
				}
			}
			return found.ToArray();
		}

		static readonly Dictionary<string, Type> s_componentTypes = new Dictionary<string, Type>();

		internal static Type FindComponentType(string name)
		{
			Type found;
			if (s_componentTypes.TryGetValue(name, out found))
			{
				return found;
			}
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = a.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (Type t in types)
				{
					if (t != null && t.Name == name && typeof(Component).IsAssignableFrom(t))
					{
						found = t;
						break;
					}
				}
				if (found != null)
				{
					break;
				}
			}
			if (found != null)
			{
				s_componentTypes[name] = found;
			}
			return found;
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform))
			{
				Debug.LogError("AddComponent: cannot add a component of type " + (type != null ? type.Name : "null") + ".");
				return null;
			}
			foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type required in new[] { require.m_Type0, require.m_Type1 })
				{
					if (required != null && go.GetComponent(required) == null)
					{
						AddComponent(go, required);
					}
				}
			}
			Component c;
			try
			{
				c = (Component)Activator.CreateInstance(type, true);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
			c._gameObject = go;
			go._components.Add(c);
			if (c is MonoBehaviour && !go._isAsset)
			{
				s_behaviours.Add((MonoBehaviour)c);
			}
			Activate(c);
			return c;
		}

		#endregion

		#region Activation

		/// <summary>Delivers Awake/OnEnable or OnDisable through an object and its children after its active state,
		/// or a parent's, has changed.</summary>
		internal static void RefreshActive(GameObject go)
		{
			if ((object)go == null || !go._inScene || go._destroyed)
			{
				return;
			}
			bool live = go.IsActiveChain();
			if (live == go._live)
			{
				return;
			}
			go._live = live;
			foreach (Component c in go._components.ToArray())
			{
				if (live)
				{
					Activate(c);
				}
				else
				{
					Deactivate(c);
				}
			}
			foreach (Transform child in go._transform._children.ToArray())
			{
				RefreshActive(child._gameObject);
			}
		}

		static void Activate(Component c)
		{
			GameObject go = c._gameObject;
			if (c._destroyed || !go._live)
			{
				return;
			}
			if (!c._awoken)
			{
				c._awoken = true;
				Messages.Call(c, "Awake");
			}
			Behaviour b = c as Behaviour;
			if (b != null && b.enabled && !b._enabledNotified && go._live && !c._destroyed)
			{
				b._enabledNotified = true;
				MonoBehaviour mb = b as MonoBehaviour;
				if (mb != null)
				{
					Messages.Call(mb, "OnEnable");
					if (!mb._started)
					{
						s_pendingStart.Add(mb);
					}
				}
			}
		}

		static void Deactivate(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b != null && b._enabledNotified)
			{
				b._enabledNotified = false;
				Messages.Call(b, "OnDisable");
			}
			if (c is MonoBehaviour)
			{
				CoroutineScheduler.StopAll((MonoBehaviour)c);
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b._destroyed || b._gameObject == null || !b._gameObject._live || !b._awoken)
			{
				return;
			}
			if (b.enabled)
			{
				Activate(b);
			}
			else if (b._enabledNotified)
			{
				b._enabledNotified = false;
				Messages.Call(b, "OnDisable");
			}
		}

		#endregion

		#region Destroy

		struct PendingDestroy
		{
			public Object Target;
			public float Time;
		}

		static readonly List<PendingDestroy> s_pendingDestroy = new List<PendingDestroy>();
		static readonly HashSet<Object> s_destroying = new HashSet<Object>(ReferenceEqualityComparer.Instance);

		internal static void QueueDestroy(Object obj, float delay)
		{
			s_pendingDestroy.Add(new PendingDestroy { Target = obj, Time = Time.time + delay });
		}

		static void RunDestroys()
		{
			while (true)
			{
				int due = s_pendingDestroy.FindIndex(p => p.Time <= Time.time);
				if (due < 0)
				{
					return;
				}
				Object target = s_pendingDestroy[due].Target;
				s_pendingDestroy.RemoveAt(due);
				DestroyNow(target);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj._destroyed || !s_destroying.Add(obj))
			{
				return;
			}
			try
			{
				if (obj is GameObject)
				{
					DestroyGameObject((GameObject)obj);
				}
				else if (obj is Transform)
				{
					Debug.LogError("Destroying the transform component is not allowed; destroy the game object instead.");
				}
				else if (obj is Component)
				{
					Component c = (Component)obj;
					Deactivate(c);
					CallOnDestroy(c);
					c._gameObject._components.Remove(c);
					c._destroyed = true;
				}
				else
				{
					Resources.Forget(obj);
					obj._destroyed = true;
				}
			}
			finally
			{
				s_destroying.Remove(obj);
			}
		}

		static void DestroyGameObject(GameObject go)
		{
			if (go._live)
			{
				go._live = false;
				foreach (Component c in go._components.ToArray())
				{
					Deactivate(c);
				}
				foreach (Transform child in go._transform._children.ToArray())
				{
					RefreshActiveForDestroy(child._gameObject);
				}
			}
			CallOnDestroyAll(go);
			Transform parent = go._transform._parent;
			if (parent != null)
			{
				parent._children.Remove(go._transform);
				go._transform._parent = null;
			}
			MarkDestroyed(go);
		}

		/// <summary>Delivers OnDisable below an object being destroyed.</summary>
		static void RefreshActiveForDestroy(GameObject go)
		{
			if (!go._live)
			{
				return;
			}
			go._live = false;
			foreach (Component c in go._components.ToArray())
			{
				Deactivate(c);
			}
			foreach (Transform child in go._transform._children.ToArray())
			{
				RefreshActiveForDestroy(child._gameObject);
			}
		}

		static void CallOnDestroyAll(GameObject go)
		{
			foreach (Component c in go._components.ToArray())
			{
				CallOnDestroy(c);
			}
			foreach (Transform child in go._transform._children.ToArray())
			{
				CallOnDestroyAll(child._gameObject);
			}
		}

		static void CallOnDestroy(Component c)
		{
			if (c is MonoBehaviour)
			{
				CoroutineScheduler.StopAll((MonoBehaviour)c);
				if (c._awoken)
				{
					Messages.Call(c, "OnDestroy");
				}
			}
		}

		static void MarkDestroyed(GameObject go)
		{
			foreach (Transform child in go._transform._children.ToArray())
			{
				MarkDestroyed(child._gameObject);
			}
			foreach (Component c in go._components)
			{
				c._destroyed = true;
			}
			go._destroyed = true;
			if (go._inScene)
			{
				go._inScene = false;
				s_scene.Remove(go);
			}
		}

		#endregion

		#region Scenes

		sealed class PendingLoad
		{
			public string Name;
			public bool Additive;
			public AsyncOperation Operation;
		}

		static readonly List<PendingLoad> s_pendingLoads = new List<PendingLoad>();
		internal static string s_loadedLevelName = string.Empty;

		/// <summary>Frames an asynchronous load takes.</summary>
		const int kAsyncLoadFrames = 2;

		internal static AsyncOperation QueueLoad(string name, bool additive)
		{
			AsyncOperation op = new AsyncOperation();
			op._framesLeft = kAsyncLoadFrames;
			s_pendingLoads.Add(new PendingLoad { Name = name, Additive = additive, Operation = op });
			return op;
		}

		static void RunSceneLoads()
		{
			foreach (PendingLoad load in s_pendingLoads.ToArray())
			{
				if (load.Operation._framesLeft > 0)
				{
					load.Operation._framesLeft--;
					continue;
				}
				s_pendingLoads.Remove(load);
				LoadScene(load.Name, load.Additive);
				load.Operation._isDone = true;
			}
		}

		static void LoadScene(string name, bool additive)
		{
			if (!additive)
			{
				foreach (GameObject go in s_scene.ToArray())
				{
					if (!go._destroyed && go._transform._parent == null && !go._dontDestroyOnLoad)
					{
						DestroyNow(go);
					}
				}
				s_loadedLevelName = name;
			}
			if (SceneLoader != null)
			{
				try
				{
					SceneLoader(name);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			else
			{
				Debug.LogWarning("Scene '" + name + "' was loaded, but no scene loader is set.");
			}
		}

		#endregion

		#region Log

		internal static void Log(LogType type, string message)
		{
			TextWriter writer = LogWriter;
			if (writer != null)
			{
				writer.WriteLine(type == LogType.Log ? message : type + ": " + message);
			}
			Action<LogType, string> handler = Logged;
			if (handler != null)
			{
				handler(type, message);
			}
		}

		#endregion
	}
}

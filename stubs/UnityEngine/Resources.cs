// Stand-in for the Unity engine (UnityEngine): assets loaded by path. A text asset is read from the Resources
// folder (UnityEngine.StandIn.Engine.ResourcesRoot, Resources/ next to the program); there is no art, so any
// other asset is a blank placeholder of the asked type named after the path, and a prefab is a blank asset
// object (not in the scene) unless the host's Engine.PrefabBuilder builds one. Loads of one path give one asset.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public sealed class Resources
	{
		static readonly string[] s_textExtensions = { ".txt", ".xml", ".bytes", ".json", ".csv", ".html", ".htm", ".yaml", ".fnt" };
		static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			return LoadAsset(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)LoadAsset(path, typeof(T));
		}

		public static ResourceRequest LoadAsync<T>(string path) where T : Object
		{
			ResourceRequest request = new ResourceRequest();
			request._asset = Load<T>(path);
			request._isDone = true;
			return request;
		}

		/// <summary>Drops the asset; a later load of its path gives a fresh one.</summary>
		public static void UnloadAsset(Object assetToUnload)
		{
			Forget(assetToUnload);
		}

		/// <summary>Nothing that is loaded here holds memory worth freeing: done at once.</summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op._isDone = true;
			return op;
		}

		static Object LoadAsset(string path, Type type)
		{
			string key = type.FullName + "|" + path;
			Object asset;
			if (s_loaded.TryGetValue(key, out asset) && !Object.IsNull(asset))
			{
				return asset;
			}
			asset = Create(path, type);
			if ((object)asset != null)
			{
				s_loaded[key] = asset;
			}
			return asset;
		}

		static Object Create(string path, Type type)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (type == typeof(Object) || type == typeof(TextAsset))
			{
				string file = FindTextFile(path);
				if (file != null)
				{
					TextAsset text = new TextAsset(File.ReadAllBytes(file));
					text.name = name;
					return text;
				}
				return null;
			}
			if (type == typeof(GameObject))
			{
				return Engine.BuildAsset(() =>
				{
					GameObject built = Engine.PrefabBuilder != null ? Engine.PrefabBuilder(path) : null;
					return built ?? new GameObject(name);
				});
			}
			Type concrete = type == typeof(Texture) ? typeof(Texture2D) : type;
			if (concrete.IsAbstract || typeof(Component).IsAssignableFrom(concrete))
			{
				return null;
			}
			Object placeholder = (Object)Activator.CreateInstance(concrete, true);
			placeholder.name = name;
			return placeholder;
		}

		/// <summary>The text file for a Resources path (names matched without regard to case, as the engine does).</summary>
		static string FindTextFile(string path)
		{
			string dir = Engine.ResourcesRoot;
			string[] parts = path.Split('/');
			for (int i = 0; i < parts.Length - 1; i++)
			{
				if (!Directory.Exists(dir))
				{
					return null;
				}
				string next = null;
				foreach (string d in Directory.GetDirectories(dir))
				{
					if (string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase))
					{
						next = d;
						break;
					}
				}
				if (next == null)
				{
					return null;
				}
				dir = next;
			}
			if (!Directory.Exists(dir))
			{
				return null;
			}
			string last = parts[parts.Length - 1];
			foreach (string f in Directory.GetFiles(dir))
			{
				if (string.Equals(Path.GetFileNameWithoutExtension(f), last, StringComparison.OrdinalIgnoreCase)
					&& Array.IndexOf(s_textExtensions, Path.GetExtension(f).ToLowerInvariant()) >= 0)
				{
					return f;
				}
			}
			return null;
		}

		internal static void Forget(Object asset)
		{
			foreach (KeyValuePair<string, Object> pair in new List<KeyValuePair<string, Object>>(s_loaded))
			{
				if (ReferenceEquals(pair.Value, asset))
				{
					s_loaded.Remove(pair.Key);
				}
			}
		}

		internal static void Clear()
		{
			s_loaded.Clear();
		}
	}

	public sealed class ResourceRequest : AsyncOperation
	{
		internal Object _asset;

		public Object asset { get { return _asset; } }
	}

	public class TextAsset : Object
	{
		readonly byte[] _bytes;

		internal TextAsset(byte[] bytes)
		{
			_bytes = bytes;
		}

		/// <summary>The file's text (UTF-8, byte order mark dropped).</summary>
		public string text
		{
			get
			{
				using (StreamReader reader = new StreamReader(new MemoryStream(_bytes), true))
				{
					return reader.ReadToEnd();
				}
			}
		}

		public byte[] bytes { get { return _bytes; } }
	}
}

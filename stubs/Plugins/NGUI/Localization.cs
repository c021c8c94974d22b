// Stand-in for the NGUI user-interface plug-in: its localization, reading a key/value text file
// from Resources.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The texts of the current language. Setting language loads the text asset of that name from
/// Resources: one "KEY = value" per line, lines starting with // ignored, and \n in a value read
/// as a new line.
/// </summary>
public static class Localization
{
	private static readonly Dictionary<string, string> _texts = new Dictionary<string, string>();
	private static string _language;

	/// <summary>
	/// Resources path of the language file in use, such as "Strings/English_US".
	/// </summary>
	public static string language
	{
		get { return _language; }
		set
		{
			_language = value;
			Load(value);
		}
	}

	/// <summary>
	/// The text for the key, or the key itself when the language lacks it.
	/// </summary>
	public static string Get(string key)
	{
		string text;
		return _texts.TryGetValue(key, out text) ? text : key;
	}

	/// <summary>
	/// Whether the language has a text for the key.
	/// </summary>
	public static bool Exists(string key)
	{
		return _texts.ContainsKey(key);
	}

	private static void Load(string path)
	{
		_texts.Clear();
		TextAsset asset = Resources.Load<TextAsset>(path);
		if (asset == null)
		{
			Debug.LogWarning("Localization: no language file at Resources/" + path);
			return;
		}

		using (StringReader reader = new StringReader(asset.text))
		{
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				string trimmed = line.Trim();
				int split = trimmed.IndexOf('=');
				if (trimmed.StartsWith("//") || split < 0)
				{
					continue;
				}
				string key = trimmed.Substring(0, split).Trim();
				_texts[key] = trimmed.Substring(split + 1).Trim().Replace("\\n", "\n");
			}
		}
	}
}

using UnityEngine;
using System.Collections;

/// <summary>
/// Loads the art of UITexture widgets from Resources (paths relative to Textures/) and frees it
/// again, so a screen only holds the textures it shows. Called either way:
/// UITextureResourceWrapper.ResourceWrapperLoad(tex, path) or tex.ResourceWrapperLoad(path).
/// </summary>
public static class UITextureResourceWrapper
{
	#region Constants

	private const string kTextureResourcePath = "Textures/";

	#endregion

	#region Public Methods

	/// <summary>
	/// Frees the texture the widget shows and gives it the one at resourcePath.
	/// </summary>
	public static void ResourceWrapperLoad(this UITexture texture, string resourcePath)
	{
		SetLoadedTexture(texture, resourcePath, Resources.Load<Texture2D>(kTextureResourcePath + resourcePath));
	}

	/// <summary>
	/// As ResourceWrapperLoad, loading over the following frames; the coroutine ends once the widget
	/// has the texture.
	/// </summary>
	public static IEnumerator CoroutineResourceWrapperLoad(this UITexture texture, string resourcePath)
	{
		ResourceRequest request = Resources.LoadAsync<Texture2D>(kTextureResourcePath + resourcePath);
		while (!request.isDone)
		{
			yield return null;
		}

		SetLoadedTexture(texture, resourcePath, request.asset as Texture2D);
	}

	/// <summary>
	/// Takes the texture off the widget and frees it.
	/// </summary>
	public static void ResourceWrapperUnload(this UITexture texture)
	{
		Texture oldTexture = texture.mainTexture;
		texture.mainTexture = null;
		if (oldTexture != null)
		{
			Resources.UnloadAsset(oldTexture);
		}
	}

	#endregion

	#region Private Methods

	private static void SetLoadedTexture(UITexture texture, string resourcePath, Texture2D loaded)
	{
		if (loaded == null)
		{
			DebugBehaviour.LogWarning("UITextureResourceWrapper: unable to load texture " + resourcePath);
		}

		if (texture.mainTexture != loaded)
		{
			ResourceWrapperUnload(texture);
		}
		texture.mainTexture = loaded;
	}

	#endregion
}

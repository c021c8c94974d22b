using UnityEngine;

/// <summary>
/// The banners of a stronghold in a skirmish map, dressed in the owning player's faction banner
/// and colour when the stronghold win condition starts.
/// </summary>
public class SkirmishStronghold : MonoBehaviour
{
	#region Members

	[SerializeField]
	private Renderer[] _bannerRenderers;

	#endregion

	#region Public Methods

	public void SetStrongholdTextureColoring(Texture2D bannerTexture, Color tintColor)
	{
		if (_bannerRenderers == null)
		{
			return;
		}

		foreach (Renderer banner in _bannerRenderers)
		{
			if (banner == null)
			{
				continue;
			}

			banner.material.mainTexture = bannerTexture;
			banner.material.color = tintColor;
		}
	}

	#endregion
}

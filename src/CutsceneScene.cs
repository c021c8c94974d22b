using UnityEngine;

public class CutsceneScene : MonoBehaviour 
{
	public Animator MainAnimation;
	public Camera CamScene;
	
	public RenderTexture OutputTexture;
	
	/// <summary>
	/// Orthographic sort orders transparent sprites by depth along the view axis rather than
	/// distance from the camera.
	/// </summary>
	void Awake()
	{
		// Set Transparency Sort Mode to Orthographic
		CamScene.transparencySortMode = TransparencySortMode.Orthographic;
		
		// Scale to the correct aspect ration
		OutputTexture = new RenderTexture(Screen.width, Screen.height, 16);
	}

	public void Play()
	{
	}
}

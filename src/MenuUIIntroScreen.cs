/*
 * Plays the intro on tap: fades out, moves the camera by tween, waits until the camera tween is no
 * longer enabled, then shows the main menu and deactivates itself.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Implements wake-up sequence for main menu scene
/// </summary>
public class MenuUIIntroScreen : MonoBehaviour
{
	public MainMenuController	MainMenu;
	
	public TweenPosition		TweenCamera;
	public TweenAlpha			TweenVisibilityAlpha;
	
	public GameObject			TapScreenArea;
	public UILabel              LblTap;
    public UILabel              LblDemoOver;


	public void OnProceedIntro()
	{
		TapScreenArea.gameObject.SetActive(false);

        TweenVisibilityAlpha.PlayForward();
        TweenCamera.PlayForward();

        this.StartCoroutine(this.CoroutineWaitForCameraAndShowMenu());
	}
	
	
	public void SkipIntro()
	{
		// Snaps the camera to the tween's end position; this path does not show the main panel.
		TweenCamera.transform.localPosition = TweenCamera.to;
		gameObject.SetActive(false);
	}
	
	private IEnumerator CoroutineWaitForCameraAndShowMenu()
	{
		while (TweenCamera.enabled)
		{
			yield return null;
		}
		
		MainMenu.ShowMainPanelFirstTime();
		this.gameObject.SetActive(false);
	}
}

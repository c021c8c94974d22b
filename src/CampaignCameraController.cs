/*
 * Moves the campaign camera between a fixed zoomed-out pose and a pose just above a map target by
 * tweening between two reference transforms. The zoom methods first move ZoomedInTransform to the
 * target plus v3TargetOffset, then start the tween. IsAnimating reports whether that tween is
 * still enabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CampaignCameraController : MonoBehaviour
{	
	public Camera CamCampaign;
	public TweenTransform TweenCam;
	public Transform ZoomedOutTransform;
	public Transform ZoomedInTransform;
	
	/// <summary>
	/// World-space offset from target to zoomed-in camera: a target at (2, 0, 3) puts the camera at
	/// (2, 0.4, 2.85).
	/// </summary>
	private Vector3 v3TargetOffset = new Vector3(0f, 0.4f, -0.15f);
	
	public bool IsAnimating {
		get { return TweenCam.enabled; }
	}
	
	public void ZoomIntoTarget (Vector3 targetPos) {
		ZoomedInTransform.position = targetPos + v3TargetOffset;
		FENVIBEXTools.StartTween(TweenCam, ZoomedOutTransform, ZoomedInTransform);
		StartCoroutine(CoroutineTransitionToBlack());
	}

	/// <summary>
	/// Snaps to the zoomed-in pose without a tween, so a later ZoomOutTarget starts from where the
	/// camera already is.
	/// </summary>
	public void SetCameraToZoomInPos (Vector3 targetPos) {
		CamCampaign.transform.position = targetPos + v3TargetOffset;
		CamCampaign.transform.rotation = ZoomedInTransform.rotation;
	}
	
	public void ZoomOutTarget (Vector3 targetPos) {
		ZoomedInTransform.position = targetPos + v3TargetOffset;
		TransitionController.Instance.HideTransition(0.5f);
		FENVIBEXTools.StartTween(TweenCam, ZoomedInTransform, ZoomedOutTransform);
	}

	IEnumerator CoroutineTransitionToBlack()
	{
		yield return new WaitForSeconds(0.5f);
	}
}

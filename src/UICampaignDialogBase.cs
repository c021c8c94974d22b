/*
 * Base for campaign dialogs that slide in from the left. Start records a shown position and an
 * off-screen hidden position, then deactivates the object. Show plays both tweens forward from
 * hidden to shown and enables the input blocker. Hide reverses the tweens, and a coroutine waits
 * for both to stop before it deactivates the object and calls UnloadResources for subclasses.
 */
using UnityEngine;
using System.Collections;

public class UICampaignDialogBase : MonoBehaviour 
{
	public System.Action WillHide = new System.Action(() => { });
	public TweenPosition TweenPosVisible = null;
	public TweenRotation TweenRotVisible = null;
	public Collider ColliderInputBlock = null;
	public Transform LeftAnchor = null;
	private Vector3 _v3HidePos;
	private Vector3 _v3ShowPos;
	private float xHideOffset = -800;

	public bool IsAnimating
	{
		get
		{
			return TweenPosVisible.enabled || TweenRotVisible.enabled;
		}
	}
	
	public virtual void Start()
	{
		_v3ShowPos = transform.localPosition;
		_v3ShowPos.x = 0;
		_v3HidePos = _v3ShowPos;
		// The hidden x lies 800 units left of LeftAnchor's local x; an anchor at -512 gives -1312.
		_v3HidePos.x = LeftAnchor.transform.localPosition.x + xHideOffset;

		gameObject.SetActive(false);
	}

	protected virtual void Show()
	{
		AudioController.Play(SoundHookID.UI_PaperSlide);
		gameObject.SetActive(true);
		// Stops a pending hide coroutine so it cannot deactivate the dialog after it has been
		// reopened.
		StopAllCoroutines();
		FENVIBEXTools.StartTween(TweenPosVisible, _v3HidePos, _v3ShowPos);
		TweenRotVisible.PlayForward();
		
		ColliderInputBlock.enabled = true;
	}
	
	public virtual void Hide()
	{
		AudioController.Play(SoundHookID.UI_PaperSlideOut);
		WillHide();
		ColliderInputBlock.enabled = false;
		TweenPosVisible.PlayReverse();
		TweenRotVisible.PlayReverse();
		StartCoroutine(CoroutineDisableAfterHide());
	}

	protected IEnumerator CoroutineDisableAfterHide()
	{
		while(TweenPosVisible.enabled || TweenRotVisible.enabled)
		{
			yield return null;
		}

		gameObject.SetActive(false);

		UnloadResources();
	}

	protected virtual void UnloadResources()
	{}

	public virtual void OnCloseDialog()
	{
		AudioController.Play (SoundHookID.UI_PaperSlideOut);

		Hide();
	}
}

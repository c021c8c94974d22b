/*
 * Shows an image as a screen-space billboard that follows a 3D anchor as the camera moves. After
 * one frame, CoroutineDisplayEffect builds the 2D anchor from PrefabTextureEffect, sizes its
 * UITexture to PixelWidth by PixelHeight, syncs it to the world anchor, loads TexturePath and
 * caches its TweenAlpha, then hands lifetime to the base destruction mode. Show and Hide play that
 * tween forward or back, HideAndDestroy waits until it is no longer enabled before destroying, and
 * OnDestroy removes the anchor and unloads the texture.
 */
using UnityEngine;
using System.Collections;

public class EffectBillboardTexture : EffectBase 
{
	public GameObject PrefabTextureEffect = null;
	public Transform Transform3DAnchor = null;
	public int PixelWidth = 75;
	public int PixelHeight = 75;
	public string TexturePath;
	
	private bool _isVisible = true;
	private UITexture _texture;
	private TweenAlpha _tweenVisible;
	
	public bool IsVisible
	{ 
		get{ return _isVisible; } 
	}
	
	public override void OnDestroy()
	{
		if(_texture != null)
		{
			// remove 2D anchor
			Anchor2DController.Instance.Remove2DAnchorObject(_texture.transform.parent.gameObject);
			_texture.gameObject.SetActive(false);
			UITextureResourceWrapper.ResourceWrapperUnload(_texture);
		}
	
		// let application clean up rest
		base.OnDestroy();
	}
	
	public void Show()
	{
		if(_tweenVisible != null)
		{
			_tweenVisible.PlayForward();
		}
			
		_isVisible = true;
	}
	
	public void Hide()
	{
		if(_tweenVisible != null)
		{
			_tweenVisible.PlayReverse();
		}
		
		_isVisible = false;
	}
	
	public void HideAndDestroy()
	{
		// Only an active, visible effect starts the wait; otherwise it is just marked hidden and
		// its removal is left to the base destruction mode.
		if(gameObject.activeInHierarchy && _isVisible)
		{
			StartCoroutine(CoroutineDestroyWhenDone());
		}
		
		_isVisible = false;
	}
	
	private IEnumerator CoroutineDestroyWhenDone()
	{
		// With no cached tween the loop ends at once and the object is destroyed immediately.
		while(_tweenVisible != null && _tweenVisible.enabled == true)
		{
			yield return null;
		}
		
		Destroy(gameObject);
	}
	
	protected override IEnumerator CoroutineDisplayEffect()
	{		
		yield return null;
		
		Anchor2DController anchor2D = Anchor2DController.Instance;
		GameObject anchor2DObj = anchor2D.CreateCameraMove2DAnchor(PrefabTextureEffect, Transform3DAnchor);
		if(anchor2DObj == null)
		{
			ConsoleNGUI.Log("EffectBillboardTexture.CoroutineDisplayEffect() : Unable to create 2D anchor : " + this.gameObject.name);
			yield break;
		}
		
		// Cache the texture we'll display our image with
		_texture = anchor2DObj.GetComponentInChildren<UITexture>();
		if(_texture == null)
		{
			ConsoleNGUI.Log("EffectBillboardTexture.CoroutineDisplayEffect() : Unable to locate texture on anchor object");
			yield break;
		}
		
		// default to unit size
		_texture.width = PixelWidth;
		_texture.height = PixelHeight;
		anchor2D.SyncScreenObjectToWorldAnchor(anchor2DObj);

		UITextureResourceWrapper.ResourceWrapperLoad(_texture, TexturePath);
		
		_tweenVisible = _texture.GetComponent<TweenAlpha>();
		
		// Let our base class handle destroy behaviour.
		yield return StartCoroutine(base.CoroutineDisplayEffect());
	}
}

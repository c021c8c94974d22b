using UnityEngine;
using System.Collections;

/// <summary>
/// Floating text drawn as a 2D label that follows a 3D anchor transform.
/// </summary>
public class EffectBillboardText : EffectBase 
{
	public GameObject PrefabTextEffect = null;
	public Transform Transform3DTextAnchor = null;
	public bool TextAnchorUpdateSync = false;
	public string LocalizationKey;
	public Color TextColor = Color.white;
	public bool UseGradient = false;
	
	private UILabel _text2D;
	private string _dynamicString;
	private int _dynamicSize;
	
	private static readonly Color kDaqanTextColor = new Color(253.0f / 255.0f, 248.0f / 255.0f, 164.0f / 255.0f);
	private static readonly Color kUthukTextColor = new Color(255.0f / 255.0f, 0.0f / 255.0f, 0.0f / 255.0f);
	private static readonly Color kBanditTextColor = new Color(229.0f / 255.0f, 178.0f / 255.0f, 103.0f / 255.0f);
	
	public override void OnDestroy()
	{
		if(_text2D != null)
		{
			// The label sits under the anchor object, so the parent is what the anchor controller
			// tracks.
			Anchor2DController.Instance.Remove2DAnchorObject(_text2D.transform.parent.gameObject);
		}
		
		base.OnDestroy();
	}
	
	public void SetEffectText(string newText)
	{
		if(_text2D != null)
		{
			_text2D.text = newText;
		}
		
		// Stored so text set before the label exists is applied once it is created.
		_dynamicString = newText;
	}
	
	public void SetEffectFontSize(int newSize)
	{
		if(_text2D != null)
		{
			_text2D.fontSize = newSize;
		}
		
		// Zero means no override; the prefab's font size is kept.
		_dynamicSize = newSize;
	}
	
	private void LoadTextColorForFaction()
	{
		// Any faction other than Bandit or Uthuk gets the Daqan colour.
		switch(MyFaction)
		{
		case Faction.Bandit:
			TextColor = kBanditTextColor;
			break;
		case Faction.Uthuk:
			TextColor = kUthukTextColor;
			break;
		default:
			TextColor = kDaqanTextColor;
			break;
		}
	}

	protected override IEnumerator CoroutineDisplayEffect()
	{
		Anchor2DController anchor2D = Anchor2DController.Instance;
		GameObject anchor2DObj = null;
		// Choose whether the label follows the anchor's own movement or only camera movement.
		if(TextAnchorUpdateSync)
		{
			anchor2DObj = anchor2D.CreateTransformChange2DAnchor(PrefabTextEffect, Transform3DTextAnchor);
		}
		else
		{
			anchor2DObj = anchor2D.CreateCameraMove2DAnchor(PrefabTextEffect, Transform3DTextAnchor);
		}
		
		if(anchor2DObj == null)
		{
			ConsoleNGUI.Log("EffectBillboardText.CoroutineDisplayEffect() : Unable to create new anchor object : " + this.gameObject.name);
			yield break;
		}
		
		// Cache the label we'll display our text with
		_text2D = anchor2DObj.GetComponentInChildren<UILabel>();
		if(_text2D == null)
		{
			ConsoleNGUI.Log("EffectBillboardText.CoroutineDisplayEffect() : Unable to locate UILabel on anchor object");
			yield break;
		}
		
		// Sync our 2D and 3D objects so that the label doesn't jump on visible
		anchor2D.SyncScreenObjectToWorldAnchor(anchor2DObj);
		
		// Allow a single frame to pass to occlude frame rate drops and give the sync enough
		// time to prevent text objects from jumping around on creation/visibility
		yield return null;
		
		// Link text to displayed string
		if(!string.IsNullOrEmpty(LocalizationKey))
		{
			_text2D.text = Localization.Get(LocalizationKey);
		}
		else
		{
			_text2D.text = string.Empty;
		}
		
		// Assign override text if needed
		if(!string.IsNullOrEmpty(_dynamicString))
		{
			// Dynamic text set through SetEffectText wins over the localized key.
			_text2D.text = _dynamicString;
		}	
		
		// Assign override size if needed
		if(_dynamicSize != 0)
		{
			_text2D.fontSize = _dynamicSize;
		}
		
		// get the correct color based on faction
		LoadTextColorForFaction();
		
		// Faction colour always replaces the inspector TextColor.
		_text2D.color = TextColor;
		
		// Let our base class handle destroy behaviour.
		yield return StartCoroutine(base.CoroutineDisplayEffect());
	}
	
}

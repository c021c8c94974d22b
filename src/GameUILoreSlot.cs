/**
* The class for each individual slot in the lore shelf.
*/
using UnityEngine;

public class GameUILoreSlot : MonoBehaviour {
	public const string kSaturationShaderValue		= "_Saturation";

	public UITexture TextureLorePicture;
	private LoreCardBase _model								= null;
	public GameObject SetUsableFX							= null;
	public GameObject SetActiveFX							= null;
	public GameObject NewPowerFX							= null;

	/// <summary>
	/// This tint is applied together with zero saturation while a loaded card is unusable.
	/// </summary>
	private Color _disabledColor 							= new Color(0.42f, 0.65f, 0.72f);

	private bool _forceDisabled;
    
	public System.Action<GameUILoreSlot> LoreTapped 	= delegate(GameUILoreSlot a) { };


	/// <summary>
	/// Setting the same value does nothing. Turning it on greys out the slot. Turning it off
	/// reloads the slot, so usability is checked again from the card.
	/// </summary>
	public bool ForceDisabled {
		get {
			return _forceDisabled;
		}
		set {
			if (value == _forceDisabled) {
				return;
			}
			_forceDisabled = value;
			if (_forceDisabled) {
				SetUsable(false);
			} else {
				ReloadSlot();
			}
		}
	}

	public LoreCardBase Model {
		get {
			return _model;
		}
		set {
			_model = value;
		}
	}

	void OnDestroy() {
		// Saturation is put back to 1 on the material before the texture is unloaded, so the value
		// isn't left at 0.
		TextureLorePicture.material.SetFloat(kSaturationShaderValue, 1f);
		UITextureResourceWrapper.ResourceWrapperUnload(TextureLorePicture);
	}
	
	public void LoadLoreCard(LoreCardBase toLoad) {
		// The new-power effect and sound play only when an empty slot receives a card, not when a
		// card is replaced or reloaded.
		if (_model == null && toLoad != null) {
			NewPowerFX.gameObject.SetActive(true);
			AudioController.Play(SoundHookID.UI_LoreIcon);
		}

		_model = toLoad;
		SetActiveAbility(false);
		if (_model == null) {
			// An empty slot shows the INVALID icon in full colour. The SetUsable(false) call here
			// changes no visuals, because _model is null.
			UITextureResourceWrapper.ResourceWrapperLoad(TextureLorePicture, LoreCardBase.GetLoreIconImageResourcePath(LoreCardID.INVALID));
			SetUsableFX.SetActive(false);
			SetUsable(false);
			SetTextureSaturation(1f);
			TextureLorePicture.color = Color.white;
		} else {
			UITextureResourceWrapper.ResourceWrapperLoad(TextureLorePicture, _model.ResourcePathIcon);
			// RegisterEvents unsubscribes first, so reloading the same card doesn't add the
			// handler twice.
			RegisterEvents();
			
			// The slot is usable only if the card's last playable check passed and the slot isn't
			// forced off.
			SetUsable(toLoad.IsPlayableLastCheck && !_forceDisabled);
		}
	}
	
	public void ReloadSlot() {
		LoadLoreCard(_model);
	}
	
	public void SetActiveAbility(bool isActive) {
		SetActiveFX.SetActive(isActive);
	}

	public void OnClick() {
		if (InteractionManager.Instance.GetInputEnabled() && InteractionManager.CanInteractWith(gameObject)) {
			LoreTapped(this);
		}
	}
	
	public void SetUsable(bool newValue) {
		// The usable sound plays on every call with true, even if the slot was already usable.
		if (newValue) {
			SetUsableFX.SetActive(true);
			AudioController.Play(SoundHookID.UI_LoreIcon);

			if (_model != null) {
				SetTextureSaturation(1f);
				TextureLorePicture.color = Color.white;
			}
		} else {
			SetUsableFX.SetActive(false);

			if (_model != null) {
				SetTextureSaturation(0f);
				TextureLorePicture.color = _disabledColor;
			}
		}
	}

	private void SetTextureSaturation(float newSatLevel) {
		TextureLorePicture.material.SetFloat(kSaturationShaderValue, newSatLevel);

		// The saturation is also written to the draw call's base and dynamic materials. If the
		// draw call is null, only the widget's own material is changed.
		UIDrawCall drawCall = TextureLorePicture.drawCall;
		if (drawCall == null) {
			return;
		}
		if (drawCall.baseMaterial != null) {
			drawCall.baseMaterial.SetFloat(kSaturationShaderValue, newSatLevel);
		}
		if (drawCall.dynamicMaterial != null) {
			drawCall.dynamicMaterial.SetFloat(kSaturationShaderValue, newSatLevel);
		}
	}
	
	private void OnLoreCardPlayableChanged(LoreCardBase card, bool canBePlayed) {
		// Events for another card, or events received while the slot is forced off, are ignored.
		if (card != _model || _forceDisabled) {
			return;
		}

		SetUsable(canBePlayed && !_forceDisabled);
	}
	
	private void RegisterEvents() {
		UnregisterEvents();
		
		if (_model != null) {
			_model.CardPlayableWillChange += OnLoreCardPlayableChanged;
		}
	}
	
	private void UnregisterEvents() {
		if (_model != null) {
			_model.CardPlayableWillChange -= OnLoreCardPlayableChanged;
		}
	}
}

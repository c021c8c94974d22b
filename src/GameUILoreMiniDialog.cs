/**
* Control the mini lore dialogs shown in the lore pickant. Used to cast a card.
*/
using UnityEngine;
using System.Collections;

public class GameUILoreMiniDialog : MonoBehaviour {
	public UITexture TexPicture;
	public UITexture TexBG;
	public UILabel LblTitle;
	public UILabel LblDescription;
	public UILabel LblCost;
	public TweenScale TweenScale;
	public TweenPosition TweenPos;
	public Renderer MeshGlow;

	/// <summary>
	/// The events start as empty delegates, so CardSelected and CardUsed can be invoked even when
	/// nothing is subscribed.
	/// </summary>
	public System.Action<LoreCardBase> CardUsed 	= delegate(LoreCardBase a) { };
	public System.Action<GameUILoreMiniDialog> CardSelected = delegate(GameUILoreMiniDialog a) { };

	public UISprite LoreCastButton						= null;	
	public UISprite LoreCastRing						= null;
	public UISprite PhaseUseIcon						= null;
	public GameObject CanUseCardFX						= null;

	private LoreCardBase _modelCard						= null;
	/// <summary>
	/// ShowCard sets both this field and _modelCard to the same card. Model reads _modelCard, while
	/// UseCard passes this field.
	/// </summary>
	private LoreCardBase _model							= null;

	private bool _allowInput 							= true;
	private bool _wasUsed 								= false;

	private Color _bgColor;
	private Color _titleColor;
	
	private static Color _discardColor					= Color.gray;

	public LoreCardBase Model {
		get {
			return _modelCard;
		}
	}

	void Awake() {
		// The title's original colour is stored once. SetTintColor multiplies this stored colour,
		// so repeated tints don't compound.
		_titleColor = LblTitle.color;
	} 

	void OnDestroy () {
		if (TexPicture != null) {
			UITextureResourceWrapper.ResourceWrapperUnload(TexPicture);
			TexPicture.material = null;
		}
	}
	
	public void ShowCard(LoreCardBase cardToLoad, PlayerController castingPlayer) {
		_modelCard = cardToLoad;
		gameObject.SetActive(true);
		// This cancels any running CoroutineHideCard, so a hide started earlier can't deactivate
		// the card after it has been shown again.
		StopAllCoroutines();

		UITextureResourceWrapper.ResourceWrapperLoad(TexPicture, cardToLoad.ResourcePathMedImage);
		LblTitle.text = cardToLoad.ModifierTitle.ToLower();
		LblDescription.text = cardToLoad.ModifierDescription;
		LblCost.text = string.Format("{0}›", cardToLoad.Cost);
	
		_bgColor = GameUILoreDialog.GetGlowColorForFaction(castingPlayer.Data.Faction);
		Color trans = _bgColor;
		trans.a = 0.7f;
		MeshGlow.sharedMaterial.SetColor("_TintColor", _bgColor);

		// The description is shown again and every tint goes back to white before the card is
		// displayed.
		SetDiscardViewVisible(false);

		TweenScale.PlayForward();
		FENVIBEXTools.ResetPlayForward(TweenPos);

		GameUILoreDialog.LoadLoreBGTexture(TexBG, castingPlayer.Data.Faction);
		LoreCastRing.spriteName = GameUILoreDialog.GetSpriteAtlasNameForFactionLoreCastRing(castingPlayer.Data.Faction);

		// _wasUsed is cleared so that UseCard can fire CardUsed once for each ShowCard.
		_wasUsed = false;

		PhaseUseIcon.spriteName = cardToLoad.PhaseSpriteIcon;

		SetUseable(cardToLoad.CanLoreCardBePlayed());

		_model = cardToLoad;
	}

	/// <summary>
	/// The button sprite comes from _modelCard, so call this only after ShowCard has set it.
	/// </summary>
	public void SetUseable(bool isUsable) {
		LoreCastButton.spriteName = GameUILoreDialog.GetSpriteAtlasNameForLoreCardCastButton(_modelCard, isUsable);
		MeshGlow.gameObject.SetActive(isUsable);
		LoreCastButton.color = isUsable ? Color.white : Color.gray;
		CanUseCardFX.SetActive(isUsable);
	}

	public void SetDiscardViewVisible(bool isDiscarded) {
		LblDescription.gameObject.SetActive(!isDiscarded);
        SetTintColor(isDiscarded ? _discardColor : Color.white);
    }

	public void SetCastViewVisible(bool isCasting) {
		LblDescription.gameObject.SetActive(!isCasting);
        SetTintColor(isCasting ? GameUILoreDialog.CastColorTint : Color.white);
    }

	public void OnClick () {
		DebugBehaviour.Log ("LoreMiniViewClicked: " + this.gameObject.name + " AllowInput: " + _allowInput + " CanInteractWith: " + InteractionManager.CanInteractWith(gameObject));
		
		// Clicks are dropped while input is off or while InteractionManager blocks this object.
		if ( !_allowInput || !InteractionManager.CanInteractWith(gameObject)) {
			return;
		}
		
		CardSelected(this);
	}
	
	public void UseCard() {
		// A second call after a cast does nothing until the next ShowCard.
		if (_wasUsed) {
			return;
		}
		_wasUsed = true;
		CardUsed(_model);
	}

	public void HideImmediate() {
		gameObject.SetActive(false);
		// Resetting the position tween makes the next ShowCard's PlayForward start from the
		// beginning.
		TweenPos.ResetToBeginning();
	}

	public void HideCard() {
		StartCoroutine(CoroutineHideCard());
	}

	/// <summary>
	/// The position tween plays backwards at the same time as the scale tween. The object is
	/// deactivated only after the scale reverse finishes.
	/// </summary>
	public IEnumerator CoroutineHideCard() {
		TweenPos.PlayReverse();
		yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(TweenScale));
		gameObject.SetActive(false);
	}

     private void SetTintColor(Color newTintColor)
     {
         // GetComponentsInChildren with no argument skips inactive components, so a hidden
         // description label keeps its old colour.
         UIWidget[] widgets = this.GetComponentsInChildren<UIWidget>();

         foreach (UIWidget widget in widgets)
         {
             widget.color = newTintColor;
         }

         // The title is set last, as the stored colour times the tint. A white tint therefore
         // brings back the original title colour.
         LblTitle.color = _titleColor * newTintColor;
     }
}

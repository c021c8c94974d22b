/*
 * Shows one lore card in a large dialog. ShowCard fills the texture, text, cost, phase icon,
 * faction background and glow from the card and the casting player, then animates in according to
 * a LoreCardShowType. Only ExistingCardPlayer shows the cast button, and OnUseClicked raises
 * CardUsed at most once per showing. HideCard and HideImmediate both clear the active dialog and
 * the darkening and end by raising DialogDismissed: HideCard after a reverse animation tracked in
 * _hideRoutine, HideImmediate at once. Static helpers map a faction to ring sprite names,
 * background textures and glow colors, and a card's play type to the cast button sprite name.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GameUILoreDialog : MonoBehaviour, IGameDialog 
{
    public enum LoreCardShowType
    {
        NewCardPlayer,
        ExistingCardPlayer,
        ExistingCardNoCast,
        EnemyCard,
    }

    public UITexture TextureBig;
    public UITexture TexBG;
    public UILabel LblTitle;
    public UILabel LblDescription;
    public UILabel LblCost;
    public Renderer[] GlowMeshes;
    public UISprite LoreCastButton;
    public UISprite LoreCastRing;
    public UISprite PhaseUseIcon;
	public TweenPosition TweenPos;
	public TweenScale TweenScale;
    public GameObject CanUseCardFX;
    public GameObject ColoringParent;    
    public Collider OutsideCollider;

    public const string kLoreCardPlayTypeOffensiveOn = "lore_offensive_ON";
    public const string kLoreCardPlayTypeOffensiveOff = "lore_offensive_OFF";
    public const string kLoreCardPlayTypeDefensiveOn = "lore_defensive_ON";
    public const string kLoreCardPlayTypeDefensiveOff = "lore_defensive_OFF";
    
    public Action<LoreCardBase> CardUsed = (LoreCardBase a) => { };
    public Action DialogDismissed = () => { };

    private bool _allowInput = true;
    private LoreCardBase _model;
    /// <summary>
    /// Reset by each ShowCard and set on the first accepted use, so repeated taps raise CardUsed
    /// only once per showing.
    /// </summary>
    private bool _wasUsed;
    /// <summary>
    /// ShowCard resets this to false. While true, OnUseClicked accepts the use without the
    /// playability check.
    /// </summary>
    private bool _showingCastOverlay;
    /// <summary>
    /// Title color captured in Awake. SetTintColor multiplies from this captured color, so repeated
    /// tints do not compound.
    /// </summary>
    private Color _titleColor;
    private string _castRingSprite;

    private LoreCardShowType _displayMode;
    /// <summary>
    /// The running hide coroutine, or null. ShowCard stops it so that a hide already under way
    /// cannot deactivate a newly shown card.
    /// </summary>
    private IEnumerator _hideRoutine;
    
    public static Color CastColorTint = new Color(0.3019608f, 0.70980394f, 0.8156863f);

    public bool IsVisible { get { return gameObject.activeInHierarchy; } }
    public LoreCardBase Model { get { return _model; } }
    
    private void Awake()
    {
        _titleColor = LblTitle.color;
    }

    private void OnDestroy()
    {
        if (TextureBig != null) { UITextureResourceWrapper.ResourceWrapperUnload(TextureBig); }
        if (TexBG != null) { UITextureResourceWrapper.ResourceWrapperUnload(TexBG); }
    }

    public void ShowCard(LoreCardBase cardToLoad, PlayerController castingPlayer, LoreCardShowType displayType)
    {   
        if (_hideRoutine != null) { StopCoroutine(_hideRoutine); _hideRoutine = null; }
        gameObject.SetActive(true);
        GameUIManager.Instance.DialogDarkening.ShowDarkening();
        GameUIManager.Instance.ActiveDialog = this;
        _displayMode = displayType;

        _showingCastOverlay = false;
        SetTintColor(Color.white);
        UITextureResourceWrapper.ResourceWrapperLoad(TextureBig, cardToLoad.ResourcePathImage);
        if (displayType == LoreCardShowType.ExistingCardPlayer)
        {
            AudioController.Play(SoundHookID.UI_Lore_Power_Appear);
        }
        LoadLoreBGTexture(TexBG, castingPlayer.Data.Faction);

        LblTitle.text = cardToLoad.ModifierTitle.ToLower();
        LblDescription.text = cardToLoad.ModifierDescription;
        LblCost.text = cardToLoad.Cost.ToString();
        _wasUsed = false;
        PhaseUseIcon.spriteName = cardToLoad.PhaseSpriteIcon;

        LoreCastButton.gameObject.SetActive(false);
        CanUseCardFX.SetActive(false);

        bool canBePlayed = cardToLoad.CanLoreCardBePlayed();
        LoreCastButton.spriteName = GetSpriteAtlasNameForLoreCardCastButton(cardToLoad, canBePlayed);

        if (displayType == LoreCardShowType.ExistingCardPlayer)
        {
            LoreCastButton.gameObject.SetActive(true);
            LoreCastButton.color = (canBePlayed) ? (Color.white) : Color.gray;

            LoreCastRing.spriteName = GetSpriteAtlasNameForFactionLoreCastRing(castingPlayer.Data.Faction);

            CanUseCardFX.SetActive(canBePlayed);
        }

        Color glowColor = GetGlowColorForFaction(castingPlayer.Data.Faction);
        // Glow alpha starts at 0.5 and rises by 0.25 per mesh, so three meshes get 0.5, 0.75 and
        // 1.0.
        glowColor.a = 0.5f; // Force the mesh opacity to 50% At the start
        for (int i = 0; i < GlowMeshes.Length; ++i)
        {
            // The glow is shown only when the card can be played, or for an enemy card.
            GlowMeshes[i].gameObject.SetActive(canBePlayed || displayType == LoreCardShowType.EnemyCard);
            GlowMeshes[i].material.SetColor("_TintColor", glowColor);
            glowColor.a += 0.25f; // Each mesh is a little higher opacity
        }
        
        AnimateShowForType(_displayMode);
        
        _model = cardToLoad;
    }

    public void OnOutsideLoreClicked()
    {
        // Taps outside the card close it unless input is off or something else blocks the outside
        // collider.
        if (!_allowInput || (OutsideCollider != null && !InteractionManager.CanInteractWith(OutsideCollider.gameObject))) { return; }
        HideCard();
    }
    
    public void OnUseClicked()
    {
        if (_wasUsed || !InteractionManager.CanInteractWith(gameObject)) { return; }

        // An unplayable card shows the cannot-play notification and is not marked used, so it can
        // be tapped again later.
        if (_showingCastOverlay)
        {
            _wasUsed = true;
            CardUsed(_model);
        }
        else
        {
            if (_model.CanLoreCardBePlayed())
            {
                _wasUsed = true;
                CardUsed(_model);
            }
            else
            {
                GameUIManager.Instance.NotificationArea.TextNotification.ShowText(Localization.Get("UI_GameNotification_LoreCannotBePlayed"));
            }
        }
    }

    public void HideDialog()
    {
        HideCard();
    }
    
    public void HideImmediate()
    {
        GameUIManager.Instance.ActiveDialog = null;
        GameUIManager.Instance.DialogDarkening.HideDarkening();

        gameObject.SetActive(false);
        DialogDismissed();        
    }

    public void HideCard()
    {
        GameUIManager.Instance.ActiveDialog = null;
        GameUIManager.Instance.DialogDarkening.HideDarkening();

        // The dialog-manager state is cleared on every call, but the hide animation starts only
        // once even if HideCard is called again while it runs.
        if (gameObject.activeInHierarchy && _hideRoutine == null)
        {
            AudioController.Play(SoundHookID.UI_Lore_Power_Close);
            _hideRoutine = CoroutineAnimateHideForType(_displayMode);
            StartCoroutine(_hideRoutine);
        }
    }

    public static string GetSpriteAtlasNameForLoreCardCastButton(LoreCardBase loreCard, bool isUsable)
    {
        if (loreCard.GetPlayType == LoreCardBase.LoreCardPlayType.Offensive)
        {
            return kLoreCardPlayTypeOffensiveOn;
        }
        else
        {
            return kLoreCardPlayTypeDefensiveOn;
        }
    }

    /// <summary>
    /// Bandit shares the Daqan ring; any other faction gets an empty sprite name.
    /// </summary>
    public static string GetSpriteAtlasNameForFactionLoreCastRing(Faction playerFaction)
    {
        switch (playerFaction)
        {
            case Faction.Uthuk: return "LoreCastRing_Uthuk";
            case Faction.Bandit:
            case Faction.Daqan: return "LoreCastRing_Daqan";
        }
        return string.Empty;
    }

    /// <summary>
    /// For a faction not listed here, the background texture is left unchanged.
    /// </summary>
    public static void LoadLoreBGTexture(UITexture texBG, Faction playerFaction)
    {
        switch (playerFaction)
        {
            case Faction.Uthuk: { UITextureResourceWrapper.ResourceWrapperLoad(texBG, "Lore/Medium/Uthuk_BG"); break; }
            case Faction.Bandit:
            case Faction.Daqan: { UITextureResourceWrapper.ResourceWrapperLoad(texBG, "Lore/Medium/Daqan_BG"); break; }
        }
    }

    /// <summary>
    /// Uthuk glows red; every other faction glows blue.
    /// </summary>
    public static Color GetGlowColorForFaction(Faction playerFaction)
    {
        switch (playerFaction)
        {
            case Faction.Uthuk: return PlayerData.kRedColor;
            default: return PlayerData.kBlueColor;
        }
    }

    private void AnimateShowForType(LoreCardShowType displayMode)
    {
        // New-player and enemy cards snap to the position tween's end with the tween disabled;
        // existing player cards replay the position tween. In every mode the scale tween restarts
        // from zero.
        switch (displayMode)
        {
            case LoreCardShowType.NewCardPlayer:
            case LoreCardShowType.EnemyCard:
                {
                    TweenPos.enabled = false;
                    TweenPos.transform.localPosition = TweenPos.to;
                    break;
                }
            case LoreCardShowType.ExistingCardPlayer:
            case LoreCardShowType.ExistingCardNoCast:
                {
                    FENVIBEXTools.ResetPlayForward(TweenPos);
                    break;
                }
        }
		TweenScale.tweenFactor = 0;
		TweenScale.PlayForward();
    }

    private IEnumerator CoroutineAnimateHideForType(LoreCardShowType displayMode)
    {
        // EnemyCard skips the position reverse. The loop below waits until both TweenScale and
        // TweenPos report disabled, then deactivates the dialog and raises DialogDismissed.
        switch (displayMode)
        {
            case LoreCardShowType.NewCardPlayer:
            case LoreCardShowType.ExistingCardPlayer:
            case LoreCardShowType.ExistingCardNoCast:
                {
                    TweenPos.transform.localPosition = TweenPos.to;
                    TweenPos.tweenFactor = 1;
                    TweenPos.PlayReverse();
                    break;
                }
        }

		TweenScale.tweenFactor = 1;
		TweenScale.PlayReverse();

		while(this.TweenScale.enabled || this.TweenPos.enabled)
        {
            yield return null;
        }

        _hideRoutine = null;
        gameObject.SetActive(false);
        DialogDismissed();
    }

    private void SetTintColor(Color newTintColor)
    {
        // No includeInactive argument is passed, so only active widgets under ColoringParent are
        // tinted. The title gets the stored base color multiplied by the tint.
        UIWidget[] colorWidgets = ColoringParent.GetComponentsInChildren<UIWidget>();
        foreach (UIWidget widget in colorWidgets)
        {
            widget.color = newTintColor;
        }
        LblTitle.color = _titleColor * newTintColor;
    }
}

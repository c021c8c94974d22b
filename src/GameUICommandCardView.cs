/*
 * Draws one command card in a UITexture, choosing a standard image, a flipped standard image, a
 * scout layout or a wizard layout from the card's type ID. LoadCommandCard stores the model and
 * gives the texture its own material on the first load. It also greys the card out through a
 * _Saturation shader value when the model is exhausted. Taps go out through the Tapped delegate,
 * passing this view.
 */
using System;
using UnityEngine;

public class GameUICommandCardView : MonoBehaviour
{
    private const string kWizardCCBG = "Commands/CCBG_Wizard";
    private const string kScoutCCBG = "Commands/CCBG_Scout";

    public UITexture TexMain;
    public UITexture TexGlow;
    public TweenAlpha TweenGlow;

    public GameObject ParentWizard;
    public UILabel LblWizardTitle, LblWizardDescription;

    public GameObject ParentScout;
    public UILabel LblScoutTitle, LblScoutDescription;


    private CommandCardBase _model;
    public CommandCardBase Model { get { return _model; } }

    public Action<GameUICommandCardView> Tapped = delegate { };


    void OnDestroy()
    {
        // Clearing Tapped drops this view's references to subscriber handlers.
        Tapped = null;
        if (TexMain != null)
        {
            if (TexMain.material != null)
            {
                // Destroys the material this view created in LoadCommandCard before unloading its
                // texture.
                Destroy(TexMain.material);
                TexMain.material = null;
            }
            UITextureResourceWrapper.ResourceWrapperUnload(TexMain);
        }
        if (TexGlow != null)
        {
            UITextureResourceWrapper.ResourceWrapperUnload(TexGlow);
        }
    }

    public void LoadCommandCard(CommandCardBase cc, bool handleFlip = false)
    {
        _model = cc;
        // A null card hides the view and leaves Model null.
        if (_model == null)
        {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);
        // Both special layouts are turned off first, so a reused view does not keep the previous
        // card's layout.
        ParentWizard.gameObject.SetActive(false);
        ParentScout.gameObject.SetActive(false);

        if (CommandCardBase.IsTypeIDStandard(cc.TypeID))    
        {
            // Flipped art is used only when the caller asks for it and either the current player
            // is not AI or the local player uses the alternate camera.
            if (handleFlip && (!GameController.Instance.CurrentPlayer.IsAI || GameController.Instance.LocalPlayer.Data.UseAltCamera))
            {
                LoadStandardFlippedView(cc.TypeID);
            }
            else
            {
                LoadStandardView(cc);
            }
        }
        else if (CommandCardBase.IsTypeIDScout(cc.TypeID))
        {
            LoadScoutView(cc);
        }
        else if (CommandCardBase.IsTypeIDSpecial(cc.TypeID))
        {
            LoadWizardView(cc as CommandCardSpecialBase);
        }

        // Created once per view from the texture's shader and current main texture, then reused on
        // later loads.
        if (TexMain.material == null)
        {
            Material mat = new Material(TexMain.shader);
            mat.mainTexture = TexMain.mainTexture;
            TexMain.material = mat;
        }

        // Exhausted cards get saturation 0; all others get 1.
        UpdateSaturation(_model.IsExhausted ? 0 : 1);

        SetGlowActive(false);
    }

    public void SetGlowActive(bool activeStatus)
    {
        // Views without a glow tween ignore this call.
        if (TweenGlow == null)
        {
            return;
        }

        TweenGlow.gameObject.SetActive(activeStatus);
        TweenGlow.enabled = activeStatus;
    }

    public void OnTapped()
    {
        Tapped(this);
        AudioController.Play(SoundHookID.UI_Button);
    }

    private void LoadStandardView(CommandCardBase ccStd)
    {
        UITextureResourceWrapper.ResourceWrapperLoad(TexMain, ccStd.BigImageResourcePath);

    }
    private void LoadStandardFlippedView(CommandCardType id)
    {
        CommandCardType flippedCCType = CommandCardBase.GetFlippedCCType(id);
        UITextureResourceWrapper.ResourceWrapperLoad(TexMain, CommandCardBase.GetMainImageResourcePath(flippedCCType));
    }
    private void LoadScoutView(CommandCardBase ccForfeited)
    {
        ParentScout.gameObject.SetActive(true);
        LblScoutTitle.text = ccForfeited.Title;
        LblScoutDescription.text = ccForfeited.Description;
        UITextureResourceWrapper.ResourceWrapperLoad(TexMain, kScoutCCBG);
    }
    private void LoadWizardView(CommandCardSpecialBase specialCC)
    {
        ParentWizard.gameObject.SetActive(true);
        LblWizardTitle.text = specialCC.Title;
        LblWizardDescription.text = specialCC.Description;
        UITextureResourceWrapper.ResourceWrapperLoad(TexMain, kWizardCCBG);
    }

    private void UpdateSaturation(float newSaturation)
    {
        if (TexMain.material != null)
        {
            // Sets the value on the texture's own material and on the draw call's base and dynamic
            // materials, each only if present.
            TexMain.material.SetFloat("_Saturation", newSaturation);
        }
        UIDrawCall dc = TexMain.drawCall;
        if (dc != null)
        {
            if (dc.baseMaterial != null)
            {
                dc.baseMaterial.SetFloat("_Saturation", newSaturation);
            }
            if (dc.dynamicMaterial != null)
            {
                dc.dynamicMaterial.SetFloat("_Saturation", newSaturation);
            }
        }
    }

    private string GetTexturePathForPersonCard(GameUICommandPhase.CommandPickerState advisor)
    {
        // Wizard and Scout map to their own person textures; any other state falls back to the
        // general one.
        string retPath = "Commands/Person_General";
        switch (advisor)
        {
            case GameUICommandPhase.CommandPickerState.Wizard:
                retPath = "Commands/Person_Wizard";
                break;
            case GameUICommandPhase.CommandPickerState.Scout:
                retPath = "Commands/Person_Scout";
                break;
            default:
                break;
        }
        return retPath;
    }
}

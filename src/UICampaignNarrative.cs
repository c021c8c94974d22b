using System.Collections;
using UnityEngine;

/// <summary>
/// Shows one narrative slide (picture, localized text, voice clip) either before a story mission or
/// when a unit is unlocked; resource paths and the localization key all come from the NarrativeID
/// name.
/// </summary>
public class UICampaignNarrative : UICampaignDialogBase
{
    /// <summary>
    /// Member names are used verbatim as resource file names and localization keys, so renaming one
    /// breaks its picture, audio and text lookups.
    /// </summary>
    public enum NarrativeID
    {
        // Narratives that happen BEFORE the given mission
        Narrative_Tutorial,
        Narrative_2,
        Narrative_3,
        Narrative_4,
        Narrative_5,
        Narrative_6,
        Narrative_7,
        Narrative_8A,
        Narrative_8B,
        Narrative_9,
        Narrative_10,
        Narrative_11AB,
        Narrative_11CD,
        Narrative_12A,
        Narrative_12B,

        // Narratives which do NOT linearly happen in the story timeline (they're unit-specific)
        Narrative_RiverwatchRider,
        Narrative_RuneGolem,
        Narrative_Roc,
    }
    
    const float kFadeDuration = 0.2f;
    
    public UITexture TexBigPicture;
    public UILabel LblText;
    public AudioSource AudioNarrative;
    public UISprite SpriteTutorialArrow;
    
    
    Mission.TypeID _missionCompleteID = Mission.TypeID.Invalid;
    
    
    /// <summary>
    /// Units without a case load nothing, so the dialog keeps whatever narrative was last loaded.
    /// </summary>
    public void LoadUnitNarrative(UnitData.UnitType unitToUnlock)
    {
        // NOTE: Do not display a narrative if the unit does not have one
        switch (unitToUnlock)
        {
            case UnitData.UnitType.Daqan_RuneGolem:
                LoadNarrativeType(NarrativeID.Narrative_RuneGolem);
                break;
                
            case UnitData.UnitType.Daqan_Roc:
                LoadNarrativeType(NarrativeID.Narrative_Roc);
                break;
                
            case UnitData.UnitType.Daqan_RiverwatchRider:
                LoadNarrativeType(NarrativeID.Narrative_RiverwatchRider);
                break;
        }
    }
    
    
    /// <summary>
    /// Missions sharing a narrative are grouped (e.g. 2A and 2B both lead to Narrative_3); an
    /// unlisted ID still overwrites the stored mission ID but loads nothing.
    /// </summary>
    public void LoadMissionCompleteNarrative(Mission.TypeID mostRecentMissionID)
    {
        // This narrative will play at the START of the NEXT mission
        // NOTE: Any mission that does NOT have a 'case' will NOT play a narrative at the start of the next one

        _missionCompleteID = mostRecentMissionID;
        switch (mostRecentMissionID)
        {
            case Mission.TypeID.Campaign0:
                LoadNarrativeType(NarrativeID.Narrative_Tutorial);
                break;
            case Mission.TypeID.Campaign1:
                LoadNarrativeType(NarrativeID.Narrative_2);
                break;
            case Mission.TypeID.Campaign2A:
            case Mission.TypeID.Campaign2B:
                LoadNarrativeType(NarrativeID.Narrative_3);
                break;
            case Mission.TypeID.Campaign3:
                LoadNarrativeType(NarrativeID.Narrative_4);
                break;
            case Mission.TypeID.Campaign4A:
            case Mission.TypeID.Campaign4B:
                LoadNarrativeType(NarrativeID.Narrative_5);
                break;
            case Mission.TypeID.Campaign5:
                LoadNarrativeType(NarrativeID.Narrative_6);
                break;
            case Mission.TypeID.Campaign6:
                LoadNarrativeType(NarrativeID.Narrative_7);
                break;
            case Mission.TypeID.Campaign7A:
                LoadNarrativeType(NarrativeID.Narrative_8A);
                break;
            case Mission.TypeID.Campaign7B:
                LoadNarrativeType(NarrativeID.Narrative_8B);
                break;
            case Mission.TypeID.Campaign8A:
            case Mission.TypeID.Campaign8B:
                LoadNarrativeType(NarrativeID.Narrative_9);
                break;
            case Mission.TypeID.Campaign9:
                LoadNarrativeType(NarrativeID.Narrative_10);
                break;
            case Mission.TypeID.Campaign10A:
                LoadNarrativeType(NarrativeID.Narrative_11AB);
                break;
            case Mission.TypeID.Campaign10B:
                LoadNarrativeType(NarrativeID.Narrative_11CD);
                break;
            case Mission.TypeID.Campaign11A:
            case Mission.TypeID.Campaign11B:
                LoadNarrativeType(NarrativeID.Narrative_12A);
                break;
            case Mission.TypeID.Campaign11C:
            case Mission.TypeID.Campaign11D:
                LoadNarrativeType(NarrativeID.Narrative_12B);
                break;
        }
    }
    
    
    void LoadNarrativeType(NarrativeID narrativeType)
    {
        // Load the resources for the narrative
        UITextureResourceWrapper.ResourceWrapperLoad(TexBigPicture, string.Format("Campaign/Narration/{0}", narrativeType));

        // Starts at the current effects volume so the narration matches other sound effects before
        // any change event arrives.
        AudioNarrative.volume = AudioController.Instance.AudioSourceFx.volume;
        AudioNarrative.clip = Resources.Load<AudioClip>(string.Format("Audio/Campaign/{0}", narrativeType));
        LblText.text = Localization.Get(narrativeType.ToString());

        // Start listening for when the FX volume changes (so the narrative audio volume can change with it, dynamically)
        AudioController.Instance.OnSFxVolumeChanged -= HandleSoundEffectVolumeChanged;
        // Removing first keeps exactly one subscription when several narratives are loaded before
        // hiding.
        AudioController.Instance.OnSFxVolumeChanged += HandleSoundEffectVolumeChanged;
    }
    
    
    public override void Hide()
    {
        // Stop the tutorial arrow if it's going (in case the user taps the play button as it's coming up)
        StopAllCoroutines();
        SpriteTutorialArrow.gameObject.SetActive(false);
    
        // No longer care when the audio volume gets changed
        AudioController.Instance.OnSFxVolumeChanged -= HandleSoundEffectVolumeChanged;
                
        // The fade runs on the persistent object because this dialog is disabled while hiding,
        // which would halt its own coroutines.
        if (AudioNarrative.isPlaying)
        {
            // Fade out the music, then finish hiding animation
            PersistentGameObject.Instance.StartCoroutine(CoroutineFadeOutAudioAndUnload());
        }
        else
        {
            // Play the hide animation, then unload our resources
            base.Hide();
        }
    }
    
    
    public void Show()
    {
        base.Show();
        AudioNarrative.Play();

        // Only the slide after the tutorial mission waits for the narration before showing the
        // arrow.
        if (_missionCompleteID == Mission.TypeID.Campaign0)
        {
            // Wait for the audio to finish before showing the arrow (for first tutorial dialog)
            StartCoroutine(CoroutineWaitForAudioCompletionThenShowArrow());
        }
    }
    
    
    protected override void UnloadResources()
    {
        AudioNarrative.Stop();
        // The clip is detached before unloading so the source never holds a reference to an
        // unloaded asset.
        AudioClip clipToUnload = AudioNarrative.clip;
        AudioNarrative.clip = null;
        Resources.UnloadAsset(clipToUnload);

        UITextureResourceWrapper.ResourceWrapperUnload(TexBigPicture);

        // Also unsubscribes here because unloading can happen without going through Hide.
        AudioController.Instance.OnSFxVolumeChanged -= HandleSoundEffectVolumeChanged;
    }
    
    
    void HandleSoundEffectVolumeChanged(float newVolume)
    {
        AudioNarrative.volume = newVolume;
    }
    
    
    // Wait for audio to be playing, then finished playing, then enable the tutorial arrow
    IEnumerator CoroutineWaitForAudioCompletionThenShowArrow()
    {
        // Wait a moment for the audio source to get 'isPlaying' = true
        yield return new WaitForSeconds(0.1f);

        while (AudioNarrative.isPlaying)
        {
            yield return null;
        }

        SpriteTutorialArrow.gameObject.SetActive(true);
    }
    
    
    // Fades out the narrative audio, then unloads all resources
    IEnumerator CoroutineFadeOutAudioAndUnload()
    {
        // Let listeners know we're hiding
        WillHide();

        // Stop taking user input
        ColliderInputBlock.enabled = false;

        // Tween out
        TweenPosVisible.PlayReverse();
        TweenRotVisible.PlayReverse();

        // Fade the audio volume
        float startVolume = AudioNarrative.volume;
        float timeStart = Time.time;
        float perComplete = 0.0f;
        // perComplete can pass 1, so Lerp clamps and the volume is forced to exactly zero after
        // the loop; e.g. 0.1 s into a 0.2 s fade at start volume 0.8 gives 0.4.
        while (perComplete < 1.0f)
        {
            perComplete = (Time.time - timeStart) / kFadeDuration;
            AudioNarrative.volume = Mathf.Lerp(startVolume, 0.0f, perComplete);
            yield return null;
        }
        AudioNarrative.volume = 0.0f;
        // One extra frame at zero volume before the clip is stopped.
        yield return null;
        
        // Stop the narration; resources are unloaded once the hide completes
        AudioNarrative.Stop();

        // Now let it finish hiding
        PersistentGameObject.Instance.StartCoroutine(CoroutineDisableAfterHide());
    }
}

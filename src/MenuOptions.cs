/*
 * Binds two sliders to the audio controller's music and effects volumes: values are read in on
 * enable, written back on each slider change, and saved on disable.
 */
using UnityEngine;

/// <summary>
/// Input for the Main Options dialog
/// </summary>
public class MenuOptions : MonoBehaviour
{
	public UISlider SliderMusic;
	public UISlider SliderSFx;

    private AudioController _audio;


    private void OnEnable()
    {
        _audio = AudioController.Instance;
        // Without an audio controller instance, the sliders keep their current values and both
        // change handlers do nothing.
        if (_audio == null)
            return;

        this.SliderMusic.value = this._audio.MusicVolume;
        this.SliderSFx.value = this._audio.SFxVolume;
    }
	
    private void OnDisable()
    {
        AudioController.Save();
    }

	public void OnSFxVolumeChanged()
	{
        if (this._audio != null)
        {
            this._audio.SFxVolume = this.SliderSFx.value;
        }
	}
	
	public void OnMusicVolumeChanged()
	{
        if (this._audio != null)
        {
            this._audio.MusicVolume = this.SliderMusic.value;
        }
	}
}

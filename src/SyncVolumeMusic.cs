using UnityEngine;

/// <summary>
/// This is an example component for how to sync the volume and play the audio source 
/// from the AudioController
/// </summary>
public class SyncVolumeMusic : MonoBehaviour {

    private AudioSource _ourAudio;

    void Start() {
        _ourAudio = GetComponent<AudioSource>();
        AudioController audioController = AudioController.Instance;

        // Starts at the current music volume and follows later changes.
        if (_ourAudio != null && audioController != null) {
            _ourAudio.volume = audioController.MusicVolume;
            // Removing first keeps a second Start from subscribing twice.
            audioController.OnMusicVolumeChanged -= OnVolumeChanged;
            audioController.OnMusicVolumeChanged += OnVolumeChanged;
            _ourAudio.Play();
        }
    }

    /// <summary>
    /// Unsubscribe so the controller, which outlives scenes, doesn't keep calling into a destroyed
    /// component.
    /// </summary>
    void OnDestroy() {
        AudioController audioController = AudioController.Instance;
        if (audioController != null) audioController.OnMusicVolumeChanged -= OnVolumeChanged;
    }

    private void OnVolumeChanged(float newVolume) {
        if (_ourAudio != null)
            _ourAudio.volume = newVolume;
    }
}

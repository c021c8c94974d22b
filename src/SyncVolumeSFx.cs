/*
 * Copies the controller's effects volume to this GameObject's AudioSource, follows later changes
 * through OnSFxVolumeChanged and starts playback; without both the source and a controller it does
 * nothing.
 */
using UnityEngine;

public class SyncVolumeSFx : MonoBehaviour {

    private AudioSource _ourAudio;

    void Start() {
        _ourAudio = GetComponent<AudioSource>();
        AudioController audioController = AudioController.Instance;

        if (_ourAudio != null && audioController != null) {
            _ourAudio.volume = audioController.SFxVolume;
            // Removing first keeps a single subscription.
            audioController.OnSFxVolumeChanged -= OnVolumeChanged;
            audioController.OnSFxVolumeChanged += OnVolumeChanged;
            _ourAudio.Play();
        }
    }

    void OnDestroy() {
        AudioController audioController = AudioController.Instance;
        if (audioController != null) audioController.OnSFxVolumeChanged -= OnVolumeChanged;
    }

    private void OnVolumeChanged(float newVolume) {
        if (_ourAudio != null)
            _ourAudio.volume = newVolume;
    }
}

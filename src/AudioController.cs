/*
 * Loads a manifest of sound hooks from a Resources XML text asset at Awake into a dictionary keyed
 * by SoundHookID, and plays them through static entry points that forward to the one registered
 * instance. One-shot plays go through the shared FX source and are recorded in a newest-first
 * list; once that list passes its limit, the oldest entries are dropped and their clips unloaded
 * when no other entry refers to the same hook. Looping plays get their own added AudioSource,
 * which Stop later finds by clip, fades out and destroys. Music draws random tracks from the
 * current set and Update starts another when the music source falls silent, while volumes are read
 * once from PlayerPrefs and written back by Save.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;

using System;

/// <summary>
/// Handles loading and playing of sound hooks and manages audio-specific settings
/// </summary>
public class AudioController : MonoBehaviour {
    /// <summary>
    /// Given without file extension, as Resources.Load expects; LoadXML reads it once per Awake.
    /// </summary>
    public const string kXMLResourcePath = "Audio/_AudioManifest";
    public const string kBaseResourcePath = "Audio/";
    public const string kAssetResourcePath = "Assets/Resources/Audio/";
    public const string kMusicResourcePath = "Audio/Music/";
    public const string kAmbientResourcePath = "Audio/AmbientTracks/";
    /// <summary>
    /// When the recent-play list grows past 30 entries PlaySound culls the 10 oldest, so a list of
    /// 31 drops back to 21.
    /// </summary>
    private const int kMaxCacheSize = 30;
    private const int kCachePurgeSize = 10;
    /// <summary>
    /// Compared against each hook's own LastTimePlayed, so two different hooks can still play back
    /// to back.
    /// </summary>
    private const float kSoundRepeatBuffer = 0.1f; // only play a sound every this many seconds

    // xml managements
    private const string kElementSoundParent = "Sounds";
    private const string kElementHook = "Hook";
    private const string kElementResource = "Resource";

    // usersettings
    private const string kKeySFxVolume = "Audio_SFX_Volume";
    private const string kKeyMusicVolume = "Audio_Music_Volume";

    /// <summary>
    /// Set in Awake by the first controller to wake; the static Play, Stop and music calls return
    /// quietly while it is null.
    /// </summary>
    private static AudioController _instance;

    public bool EnableAudio = true;

    /// <summary>
    /// SoundHook.ID is the key, so two manifest hooks with the same id make Dictionary.Add throw
    /// inside LoadXML.
    /// </summary>
    private Dictionary<SoundHookID, SoundHook> _soundHooks = new Dictionary<SoundHookID, SoundHook>();
    /// <summary>
    /// Newest at the front; a hook is added once per one-shot play, so it can appear many times,
    /// and CullOldestSoundClips counts those copies before unloading.
    /// </summary>
    private LinkedList<SoundHook> _recentClips = new LinkedList<SoundHook>();

    public AudioSource AudioSourceFx;
    public AudioSource AudioSourceMusic;
    public AudioSource AudioSourceAmbient;
    /// <summary>
    /// Default set used by PlayMusic; each name is appended to kMusicResourcePath to form the
    /// Resources path.
    /// </summary>
    private string[] MusicTracks = new string[] { "Track1_v6.4", "Track2_v2.1", "Track3_v2.1", "Track4_v2.6", "Track5_v2.4" };
    /// <summary>
    /// The array PlayRandomMusicTrack draws from; PlayMusic or PlayCampaignMapMusic must set it
    /// before a track can be chosen.
    /// </summary>
    private string[] _curMusicSet;
    /// <summary>
    /// Name of the track loaded in the music source; UnloadMusicTrack empties it, and Update only
    /// restarts music while it is non-empty, so a stopped source or one playing a stinger is not
    /// replaced.
    /// </summary>
    private string _curMusicTrack;
    private string[] CampaignMapTracks = new string[] {"Atmosphere01", "Atmosphere02", "Atmosphere03", "Atmosphere04"};

    // for persistence across
    private bool _initialized;

    /// <summary>
    /// Sources currently being faded; a second fade request for a listed source ends at once
    /// instead of running a parallel fade.
    /// </summary>
    private List<AudioSource> _fadingAudioSources = new List<AudioSource>();

    /// <summary>
    /// Falls back to the AudioController on PersistentGameObject when none has registered yet, and
    /// caches it; the static methods read _instance directly and do not use this fallback.
    /// </summary>
    public static AudioController Instance {
        get {
            // try getting it from our persistent object if we don't have it
            if (_instance == null) {
                PersistentGameObject pgo = PersistentGameObject.Instance;
                if (pgo != null) {
                    _instance = pgo.GetComponent<AudioController>();
                }
            }

            return _instance;
        }
    }

    // callbacks to any listeners (mostly UI)
    public System.Action<float> OnSFxVolumeChanged = (a) => { };
    /// <summary>
    /// Both callbacks start as empty lambdas, so the volume setters can invoke them without a null
    /// check; listeners add themselves with +=.
    /// </summary>
    public System.Action<float> OnMusicVolumeChanged = (a) => { };

    #region unity_overrides
    /// <summary>
    /// A second controller destroys only this component, not its GameObject, and returns before
    /// touching the manifest; the first claims _instance, then loads hooks and saved volumes.
    /// </summary>
    private void Awake() {
        if (_instance != null && _instance != this) {
            GameObject.Destroy(this);
            return;
        }

        _instance = this;
        LoadXML();
        LoadIfNeeded();
    }

    private void Update() {
        if (AudioSourceMusic != null && AudioSourceMusic.enabled && !AudioSourceMusic.isPlaying) {
            // A null or empty track name means music was stopped or a stinger holds the source, so
            // nothing new is chosen.
            if (string.IsNullOrEmpty(_curMusicTrack) == false)
                PlayRandomMusicTrack();
        }
    }

    /// <summary>
    /// Clears _instance only when this is the registered controller, so destroying a duplicate in
    /// Awake leaves the live one in place.
    /// </summary>
    private void OnDestroy() {
        _soundHooks.Clear();
        _recentClips.Clear();
        _fadingAudioSources.Clear();
        if (_instance == this) _instance = null;
    }
    #endregion

    #region user_settings
    /// <summary>
    /// Reading triggers the one-time load of saved volumes; writing sets the FX and ambient sources
    /// to the same value and notifies listeners, but nothing is stored until Save runs.
    /// </summary>
    public float SFxVolume {
        get {
            LoadIfNeeded();
            return AudioSourceFx.volume;
        }
        set {
            AudioSourceFx.volume = value;
            AudioSourceAmbient.volume = value;
            OnSFxVolumeChanged(AudioSourceFx.volume);
        }
    }

    /// <summary>
    /// Only the shared music source changes here; SyncVolume listeners pick up the new value
    /// through OnMusicVolumeChanged.
    /// </summary>
    public float MusicVolume {
        get {
            LoadIfNeeded();
            return AudioSourceMusic.volume;
        }
        set {
            AudioSourceMusic.volume = value;
            OnMusicVolumeChanged(value);
        }
    }
    #endregion


    /// <summary>
    /// Plays a sound using the SoundHookID
    /// </summary>
    /// <param name="soundHookID"></param>
    public static float Play(SoundHookID soundHookID) {
        // Returns 0 with no registered controller; otherwise PlaySound's result, the clip length
        // in seconds or -1 when nothing played.
        if (_instance == null) return 0;
        return _instance.PlaySound(soundHookID, false);
    }

    /// <summary>
    /// Plays a sound using the SoundHookID
    /// </summary>
    /// <param name="soundHookID"></param>
    /// <param name="loop">When true, will create an audio source and loop the audio clip</param>
    public static float Play(SoundHookID soundHookID, bool loop) {
        if (_instance == null) return 0;
        return _instance.PlaySound(soundHookID, loop);
    }

    /// <summary>
    /// Preloads the sound for a given sound id
    /// </summary>
    /// <param name="soundHookID"></param>
    /// <returns></returns>
    public static bool PreloadAudioClip(SoundHookID soundHookID) {
        return _instance != null ? _instance.PreloadClip(soundHookID) : false;
    }

    #region private_internal_functions
    /// <summary>
    /// Plays a clip from the soundHook
    /// </summary>
    /// <param name="soundHookID"></param>
    private bool PreloadClip(SoundHookID soundHookID) {
        // Loading happens inside GetClipToPlay, which for a multi-resource hook loads just the one
        // resource it picks at random; true means that pick produced a clip.
        if (soundHookID == SoundHookID.Invalid) return false;

        if (!_soundHooks.ContainsKey(soundHookID)) {
            DebugBehaviour.LogWarning("Was not able to find sound hook for ID: " + soundHookID);
            return false;
        }

        SoundHook soundHook = _soundHooks[soundHookID];

        if (soundHook == null) return false;

        AudioClip clipToPlay = soundHook.GetClipToPlay();

        // if not playing audio clip, just return
        if (clipToPlay == null)
            return false;

        return true;
    }

    /// <summary>
    /// Plays a clip from the SoundHook
    /// </summary>
    /// <param name="soundHookID"></param>
    private float PlaySound(SoundHookID soundHookID, bool loop) {
        // Every path that plays nothing returns -1, so callers can tell it apart from a real clip
        // length.
        if (!EnableAudio || soundHookID == SoundHookID.Invalid) return -1.0f;

        if (!_soundHooks.ContainsKey(soundHookID)) {
            DebugBehaviour.LogWarning("Was not able to find sound hook for ID: " + soundHookID);
            return -1.0f;
        }

        SoundHook soundHook = _soundHooks[soundHookID];
        AudioClip clipToPlay = soundHook.GetClipToPlay();

        if (clipToPlay == null) {
            DebugBehaviour.LogWarning("Loaded clip was null for soundhook: " + soundHookID);
            return -1.0f;
        }

        // if the clip was the same,
        // wait the correct amount of time before trying anything
        if (Time.realtimeSinceStartup - soundHook.LastTimePlayed < kSoundRepeatBuffer) {
            return -1.0f;
        }

        // Real time is used, so the buffer works even when timeScale is zero. Example: last played
        // at 5.00s, a call at 5.05s is rejected (0.05 < 0.1) while one at 5.12s plays and resets
        // the stamp to 5.12.
        soundHook.LastTimePlayed = Time.realtimeSinceStartup;

        // handle looping - don't cache these sound_hooks
        if (loop) {
            // The new source is not recorded anywhere; StopSound later finds it by matching its
            // clip, and it keeps the FX volume it started with.
            AudioSource newAudio = this.gameObject.AddComponent<AudioSource>();
            newAudio.volume = AudioSourceFx.volume;
            newAudio.clip = clipToPlay;
            newAudio.loop = true;
            // A pan level of 0 makes the source play as 2D whatever its position.
            newAudio.panLevel = 0;
            newAudio.Play();
        } else {
            // play the audioclip and add it to our recently played list
            AudioSourceFx.PlayOneShot(clipToPlay);

            // One entry per play, so repeated plays of a hook add repeated entries.
            _recentClips.AddFirst(soundHook);
            // see if we need to remove some old stuff
            if (_recentClips.Count > kMaxCacheSize) CullOldestSoundClips(kCachePurgeSize);
        }
        // For a looping sound this is the length of one cycle.
        return clipToPlay.length;
    }

    /// <summary>
    /// Remove the sound hooks from the cache
    /// </summary>
    public static void ClearSounds() {
        // Culls every entry, so each hook played as a one-shot is unloaded; looping sounds never
        // enter the list.
        if (_instance != null) _instance.CullOldestSoundClips(_instance._recentClips.Count);
    }

    /// <summary>
    /// Switches to the default set and, when a track is loaded, picks a different one.
    /// </summary>
    public static void PlayMusic() {
        if (_instance != null) {
            _instance._curMusicSet = _instance.MusicTracks;
            _instance.PlayRandomMusicTrack();
        }
    }

    public static void PlayCampaignMapMusic() {
        // The length check keeps PlayRandomMusicTrack from indexing an empty list.
        if(_instance != null && _instance.CampaignMapTracks.Length > 0) {
            _instance._curMusicSet = _instance.CampaignMapTracks;
            _instance.PlayRandomMusicTrack();
        }
    }

    public static void StopAmbient() {
        // The ambient source is persistent, so after the 0.4s fade it is stopped, its clip
        // unloaded and its volume restored rather than destroyed.
        if (_instance != null) _instance.StartCoroutine(_instance.CoroutineFadeOutSoundAndDestroy(_instance.AudioSourceAmbient, 0.4f));
    }

    public static void StopMusic() {
        // When the fade ends, both the ambient and the music clip are unloaded and the track name
        // emptied, so Update does not start another track.
        if (_instance != null) _instance.StartCoroutine(_instance.CoroutineFadeOutSoundAndDestroy(_instance.AudioSourceMusic, 0.2f));
    }

    public static void Stop(SoundHookID soundHookID) {
        if (_instance != null) _instance.StopSound(soundHookID);
    }

    /// <summary>
    /// Matches on the hook's last chosen clip and stops at the first source holding it, so for a
    /// multi-resource hook only a source playing that pick is faded.
    /// </summary>
    private void StopSound(SoundHookID soundHookID) {
        if (!_soundHooks.ContainsKey(soundHookID))
            return;

        SoundHook currentHook = _soundHooks[soundHookID];
        AudioClip lastPlayedClip = currentHook.LastPlayedClip;

        if (lastPlayedClip == null)
            return;

        // loop through all the audio sources
        AudioSource[] sources = this.GetComponents<AudioSource>();
        if (sources != null) {
            for (int i = 0; i < sources.Length; i++) {
                if (sources[i].clip == lastPlayedClip) {
                    StartCoroutine(CoroutineFadeOutSoundAndDestroy(sources[i]));
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Culls the oldest sound clips from memory
    /// </summary>
    private void CullOldestSoundClips(int count) {

        SoundHook toRemove;
        int numReferences = 0;

        // Works from the tail, the oldest play. Example: for newest-first [A, B, A] and count 1,
        // the tail A has two entries, so its clips stay loaded and only that entry is removed.
        for (int i = 0; i < count; i++) {
            // get the soundhook we need to remove
            toRemove = _recentClips.Last.Value;

            // count how many references to this exist
            numReferences = _recentClips.Count((item) => ReferenceEquals(item, toRemove));

            // Only the last remaining entry for a hook unloads it, so a hook still listed from a
            // newer play keeps its clips.
            if (numReferences <= 1)
            // unload the oldest clip, the call to UnloadSound decrements references
                _recentClips.Last.Value.UnloadAudioHook();

            _recentClips.RemoveLast();
        }
    }
    #endregion

    #region audio_clips
    /// <summary>
    /// Lerps volume toward 0 over dur seconds of scaled game time, then stops the source. Example:
    /// dur 0.2 and start 0.8, a frame 0.1s in sets 0.4. Added sources are destroyed; the three
    /// persistent ones are kept.
    /// </summary>
    private IEnumerator CoroutineFadeOutSoundAndDestroy(AudioSource sourceToFade, float dur = 0.2f) {
        if (_fadingAudioSources.Contains(sourceToFade)) yield break;
        _fadingAudioSources.Add(sourceToFade);
        float startTime = Time.time;
        float startVolume = sourceToFade.volume;
        float per = 0;

        while (per < 1) {
            sourceToFade.volume = Mathf.Lerp(startVolume, 0, per);
            yield return null;
            per = (Time.time - startTime) / dur;
        }
        
        sourceToFade.volume = 0;
        sourceToFade.Stop();

        // don't destroy the sources we intended to be persistent
        if (sourceToFade != AudioSourceAmbient && sourceToFade != AudioSourceFx && sourceToFade != AudioSourceMusic) GameObject.Destroy(sourceToFade);
        else {
            // These sources are reused, so the starting volume is put back; without it the next
            // track or sound would start silent.
            sourceToFade.volume = startVolume;
            UnloadAmbientTrack();
            // Each persistent source unloads the ambient clip; only non-ambient ones also unload
            // the music clip.
            if (sourceToFade != AudioSourceAmbient) UnloadMusicTrack();
        }

        _fadingAudioSources.Remove(sourceToFade);
    }
    #endregion

    #region XML_settings
    /// <summary>
    /// Builds one SoundHook per Hook element anywhere under the root Sounds element; the dictionary
    /// is cleared only after the root is found, so a missing asset or root leaves earlier hooks in
    /// place.
    /// </summary>
    private void LoadXML() {
        TextAsset audioAsset = Resources.Load<TextAsset>(kXMLResourcePath);

        if (audioAsset == null) {
            DebugBehaviour.LogWarning("AudioController - Unable to load XML at path: " + kXMLResourcePath);
            return;
        }

        XDocument xmlDoc = XDocument.Load(new MemoryStream(audioAsset.bytes));

        // error occurred loading - prolly didn't exist
        if (xmlDoc == null) {
            Resources.UnloadAsset(audioAsset);
            DebugBehaviour.LogWarning("AudioController - Unable to load XML at path: " + kXMLResourcePath);
            return;
        }

        // find the parent element
        XElement element = xmlDoc.Element(kElementSoundParent);

        if (element == null) {
            Resources.UnloadAsset(audioAsset);
            DebugBehaviour.LogWarning("AudioController - Unable to locate parent sound element <Hook>");
            return;
        }

        _soundHooks.Clear();
        // load up the hooks and their keys, return when finished
        IEnumerable<XElement> hooks = element.Descendants(kElementHook);
        foreach (XElement hookElement in hooks) {
            SoundHook hook = new SoundHook(hookElement);
            _soundHooks.Add(hook.ID, hook);
        }

        // Released once hooks are built; each SoundHook keeps only the values parsed from its
        // element.
        Resources.UnloadAsset(audioAsset);

        DebugBehaviour.Log("AudioController - Initialized with " + _soundHooks.Count + " hooks");
    }

    /// <summary>
    /// Enum.Parse is case-sensitive and also accepts numeric strings; any failure, including null
    /// input, is logged and yields Invalid.
    /// </summary>
    public static SoundHookID ConvertStringToHookID(string toParse) {
        SoundHookID parsed = SoundHookID.Invalid;
        try {
            parsed = (SoundHookID)Enum.Parse(typeof(SoundHookID), toParse);
        } catch (Exception) {
            DebugBehaviour.LogWarning("Unable to convert string to sound hook: " + toParse);
        }
        return parsed;
    }
    #endregion

    #region audiotracks
    /// <summary>
    /// Switches background loop and clears previously looping tracks while adding separate source for new track
    /// </summary>
    /// <param name="audioString">The file name in the /resources/music/ directory without the extension</param>
    public static void PlayAmbientTrack(string audioString) {
        if (_instance != null)
            _instance.PlayAmbientTrackSpecific(audioString);
    }


    /// <summary>
    /// The previous ambient clip is unloaded first; the fade-in runs on PersistentGameObject, so it
    /// belongs to that object's coroutines rather than this component's.
    /// </summary>
    private void PlayAmbientTrackSpecific(string audioString) {
        UnloadAmbientTrack();
        AudioSourceAmbient.clip = Resources.Load<AudioClip>(kAmbientResourcePath + audioString);
        PersistentGameObject.Instance.StartCoroutine(CoroutineFadeInAmbientTrack());
    }

    /// <summary>
    /// Ramps volume linearly from 0 to the volume the source had when it started, over 0.2s, then
    /// sets that volume exactly. Example: start 0.8, a frame 0.1s in gives 0.4.
    /// </summary>
    private IEnumerator CoroutineFadeInAmbientTrack() {

        AudioSourceAmbient.Play();

        float dur = 0.2f;
        float startTime = Time.time;
        float startVolume = AudioSourceAmbient.volume;
        float per = 0;

        while (per < 1) {
            AudioSourceAmbient.volume = per * startVolume;
            yield return null;
            per = (Time.time - startTime) / dur;
        }

        AudioSourceAmbient.volume = startVolume;
    }
    #endregion

    #region music_tracks
    /// <summary>
    /// Plays a message and then resumes the background music track
    /// </summary>
    public IEnumerator CoroutinePlayStinger(string audioString) {
        // Emptying the track name keeps Update from replacing the source between the stinger
        // ending and this coroutine resuming; PlayMusic then switches to the default set, even if
        // campaign map music played before.
        _curMusicTrack = null;
        UnloadMusicTrack();
        AudioSourceMusic.clip = Resources.Load<AudioClip>(kMusicResourcePath + audioString);
        AudioSourceMusic.Play();

        while (AudioSourceMusic.isPlaying) yield return null;

        PlayMusic();
    }
    #endregion

    /// <summary>
    /// Copies the current set and drops the playing track so it is not picked twice in a row.
    /// Example: five tracks with the third playing gives Range(0, 4) over the other four; the int
    /// overload excludes the maximum, so each index is valid.
    /// </summary>
    private void PlayRandomMusicTrack() {

        List<string> randomTracks = new List<string>(_curMusicSet);
        if (!string.IsNullOrEmpty(_curMusicTrack))
            randomTracks.Remove(_curMusicTrack);

        // Must follow the removal above, since UnloadMusicTrack empties _curMusicTrack.
        UnloadMusicTrack();

        _curMusicTrack = randomTracks[UnityEngine.Random.Range(0, randomTracks.Count)];

        AudioSourceMusic.clip = Resources.Load<AudioClip>(kMusicResourcePath + _curMusicTrack);
        AudioSourceMusic.Play();
    }
    /// <summary>
    /// Detaches the clip before UnloadAsset so the source holds no reference to the released asset;
    /// does nothing when no clip is set.
    /// </summary>
    private void UnloadAmbientTrack() {
        if (AudioSourceAmbient.clip != null) {
            AudioSourceAmbient.Stop();
            AudioClip oldClip = AudioSourceAmbient.clip;
            AudioSourceAmbient.clip = null;
            Resources.UnloadAsset(oldClip);
        }
    }

    /// <summary>
    /// Empties the track name even when no clip was loaded.
    /// </summary>
    private void UnloadMusicTrack() {
        if (AudioSourceMusic.clip != null) {
            AudioSourceMusic.Stop();
            AudioClip oldClip = AudioSourceMusic.clip;
            AudioSourceMusic.clip = null;
            Resources.UnloadAsset(oldClip);
        }

        _curMusicTrack = string.Empty;
    }
    #region persistence_logic
    /// <summary>
    /// Ambient volume is not stored; LoadSettings copies it from the FX volume.
    /// </summary>
    public static void Save() {
        if (_instance != null) {
            PlayerPrefs.SetFloat(kKeySFxVolume, _instance.AudioSourceFx.volume);
            PlayerPrefs.SetFloat(kKeyMusicVolume, _instance.AudioSourceMusic.volume);
        }
    }

    /// <summary>
    /// _initialized is never reset, so saved volumes are read at most once per controller.
    /// </summary>
    private void LoadIfNeeded() {
        if (!_initialized) LoadSettings();
    }

    private void LoadSettings() {
        // 0.8 is used when no value has been saved.
        AudioSourceFx.volume = PlayerPrefs.GetFloat(kKeySFxVolume, 0.8f);
        AudioSourceMusic.volume = PlayerPrefs.GetFloat(kKeyMusicVolume, 0.8f);
        AudioSourceAmbient.volume = AudioSourceFx.volume;
        _initialized = true;
    }
    #endregion
}

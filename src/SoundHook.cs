/*
 * Holds one hook parsed from a manifest Hook element: its id and a list of resource paths, each
 * with a play share. GetClipToPlay picks one resource at random by those shares, loads it through
 * Resources on first use and remembers it as the last played clip. Loaded clips are counted per
 * resource path in a static table shared by all hooks, so a path used by several hooks is only
 * released once each holder has unloaded it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

using System.Xml.Linq;

/// <summary>
/// Sound hooks are used to play one or more sounds
/// </summary>
public class SoundHook {

    // attribute managements
    private const string kAttributeID = "id";
    private const string kAttributePercent = "chance";
    private const string kElementResource = "Resource";

    /// <summary>
    /// Kept in manifest order, which GetClipToPlay walks while adding shares.
    /// </summary>
    private SoundResource[] _sounds;
    private float _lastTimePlayed;
    private SoundHookID _hookID;
    /// <summary>
    /// Reset by every GetClipToPlay and UnloadAudioHook; AudioController.StopSound uses it to find
    /// a looping source.
    /// </summary>
    private AudioClip _lastClip;

    public SoundHook(XElement dataElement) {
        LoadXML(dataElement);
    }

    #region clip_ref_count
    /// <summary>
    /// Keyed by resource path across all hooks; holds one count per SoundResource that loaded a
    /// clip.
    /// </summary>
    private static Dictionary<string, int> _refCounts = new Dictionary<string, int>();
    #endregion

    #region getters/setters
    public float LastTimePlayed {
        get { return _lastTimePlayed; }
        set { _lastTimePlayed = value;}
    }
    
    public SoundHookID ID {
        get { return _hookID; }
    }

    public AudioClip LastPlayedClip {
        get { return _lastClip; }
    }

    #endregion

    /// <summary>
    /// Chooses a random audio file to play
    /// </summary>
    /// <returns></returns>
    public AudioClip GetClipToPlay() {
        if (_sounds.Length == 0) {
            DebugBehaviour.LogError("Unable to play clip with ID: " + _hookID + " there are no sounds loaded");
            return null;
        }

        _lastClip = null;

        if (_sounds.Length == 1) {
            // simplified case for where we don't need to do any percentages and just load + return the clip
            SoundResource toLoad = _sounds[0];
            LoadSoundResource(toLoad);
            _lastClip = toLoad.Clip;
        } else {
            // find out which one we play based on percentage
            float per = UnityEngine.Random.Range(0f, 1f);
            // Cumulative walk: with shares 0.5, 0.3 and 0.2 and a roll of 0.65, the running total
            // passes 0.5 then reaches 0.8, so the second resource is picked. If the shares sum
            // below the roll, no resource matches and null is returned.
            float cur = 0;

            SoundResource soundResource = null;
            for (int i = 0; i < _sounds.Length; i++) {
                soundResource = _sounds[i];
                cur += soundResource.PlayPercent;

                if (per <= cur) {
                    LoadSoundResource(soundResource);
                    _lastClip = soundResource.Clip;
                    break;
                }
            }
        }

        return _lastClip;
    }

    /// <summary>
    /// Loads every resource of the hook; one already holding a clip is skipped and not counted
    /// again.
    /// </summary>
    public void CacheAudioHook() {
        for (int i = 0; i < _sounds.Length; i++) {
            LoadSoundResource(_sounds[i]);
        }
    }

    /// <summary>
    /// Unloading clears each resource's clip, so the next GetClipToPlay loads and counts again.
    /// </summary>
    public void UnloadAudioHook() {
        for (int i = 0; i < _sounds.Length; i++) {
            UnloadSound(_sounds[i]);
        }
        _lastClip = null;
    }

    /// <summary>
    /// Loads the provided sound resource
    /// </summary>
    private static void LoadSoundResource(SoundResource toLoad) {
        // if we already have it loaded, exit early
        if (toLoad.Clip != null)
            return;

        // increment reference count
        if (_refCounts.ContainsKey(toLoad.ResourcePath))
            _refCounts[toLoad.ResourcePath]++;
        else
            _refCounts.Add(toLoad.ResourcePath, 1);

        // The path is relative to the Audio resources folder and given without extension.
        toLoad.Clip = Resources.Load<AudioClip>(AudioController.kBaseResourcePath + toLoad.ResourcePath);

        if (toLoad.Clip == null)
            DebugBehaviour.LogWarning("Unable to load audio clip at resource path: " + AudioController.kBaseResourcePath + toLoad.ResourcePath);
    }

    private static void UnloadSound(SoundResource toUnload) {
        // if we don't have it, no reason to unload
        if (toUnload.Clip == null)
            return;

        // decrement reference count
        if (_refCounts.ContainsKey(toUnload.ResourcePath)) {
            // Example: two hooks sharing a path each load it, giving 2; the first unload drops it
            // to 1 and keeps the asset, the second drops it to 0 and calls UnloadAsset.
            _refCounts[toUnload.ResourcePath]--;

            // if no more references, we can actually unload it
            if (_refCounts[toUnload.ResourcePath] <= 0) {
                Resources.UnloadAsset(toUnload.Clip);
            }
        } else {
            DebugBehaviour.LogWarning("Unable to unload, no references for path: " + toUnload.ResourcePath);
        }

        // Cleared in every case, so this resource counts as not loaded from here on.
        toUnload.Clip = null;
    }

    /// <summary>
    /// A null Clip means not loaded and not counted in _refCounts.
    /// </summary>
    private class SoundResource {
        public AudioClip Clip;
        public string ResourcePath;
        public float PlayPercent;

        public SoundResource(string newResourcePath, float newPer) {
            ResourcePath = newResourcePath;
            PlayPercent = newPer;
        }
    }

    #region xml_handling
    /// <summary>
    /// Reads the id, then every Resource descendant: its text is the path and an optional chance
    /// attribute its share. Given shares are taken from a remaining total of 1.0, and resources
    /// without one split what is left equally once all are read.
    /// </summary>
    private void LoadXML(XElement xmlElement) {
        List<SoundResource> availableSounds = new List<SoundResource>();
        List<int> unsharedIndices = new List<int>();

        XAttribute idAttribute = xmlElement.Attribute(kAttributeID);
        if (idAttribute == null) {
            DebugBehaviour.LogWarning("SoundHook.LoadXML - Unable to find required id attribute!");
            return;
        }

        try {
            _hookID = (SoundHookID)Enum.Parse(typeof(SoundHookID), idAttribute.Value);
        } catch (Exception ex) {
            // On failure _hookID keeps its default enum value and loading goes on.
            DebugBehaviour.Log("Unable to parse HookID from value: " + idAttribute.Value + ex.ToString());
        }

        // first, grab all the values
        string resourcePath;
        float toSplitPer = 1.0f;
        float curPer = 1.0f;

        XAttribute keyAttribute;

        IEnumerable<XElement> resourceBases = xmlElement.Descendants(kElementResource);
        int numResources = resourceBases.Count();

        foreach (XElement resource in resourceBases) {
            resourcePath = resource.Value;
            keyAttribute = resource.Attribute(kAttributePercent);

            if (keyAttribute != null) {
                if (float.TryParse(keyAttribute.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out curPer)) {
                    // A share larger than what is left is cut to the remainder. Example: chances
                    // 0.6 then 0.5 become 0.6 and 0.4, leaving 0 for resources without a chance.
                    if (curPer > toSplitPer) {
                        DebugBehaviour.LogWarning("SoundHook.LoadXML - Percentages do not add up to 1.0");
                        curPer = toSplitPer;
                        toSplitPer = 0;
                    } else {
                        toSplitPer -= curPer;
                    }
                } else {
                    // A failed TryParse sets curPer to 0, so this resource gets no share and is
                    // not among those splitting the remainder.
                    DebugBehaviour.LogWarning("SoundHook.LoadXML - Unable to parse percentage attribute id: " + _hookID + " per: " + keyAttribute.Value);
                }
            } else {
                // A lone resource with no share keeps 1.0; otherwise unshared resources split the remainder after all are read.
                if (numResources > 1) {
                    curPer = 0f;
                    unsharedIndices.Add(availableSounds.Count);
                }
            }
            availableSounds.Add(new SoundResource(resourcePath, curPer));
        }

        // Example: one resource with chance 0.4 and two without give 0.4, 0.3 and 0.3.
        for (int i = 0; i < unsharedIndices.Count; i++)
            availableSounds[unsharedIndices[i]].PlayPercent = toSplitPer / unsharedIndices.Count;

        _sounds = availableSounds.ToArray();
    }
    #endregion
}

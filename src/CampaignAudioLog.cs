/*
 * Plays one campaign audio clip with timed subtitle text and a fading speaker portrait. A Load
 * method maps a mission ID to a subtitle XML resource, ParseXML fills _loadedClip and a
 * timestamp-sorted _subtitles list, and the clip is then handed to AudioOutput. Play starts the
 * audio and a per-frame coroutine that shows each subtitle once playback time reaches it. Speaker
 * changes go through a separate coroutine that fades the portrait out, swaps its texture and fades
 * it back in. When the clip ends, or Stop is called, the label is cleared, the clip is unloaded
 * and the portrait fades out.
 */
using UnityEngine;
using System;
using System.IO;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;

public class CampaignAudioLog : MonoBehaviour {

	public AudioSource AudioOutput;
	public UILabel LblSubtitle;
	public UITexture TextureSpeaker;
	public TweenAlpha TweenSpeaker;
	
	private const string kAdvisorPath = "Campaign/Advisors/";
	
	private const string kParentElement = "CampaignAudio";
	private const string kAudioElement = "Audio";
	
	private const string kSubtitleElement = "Subtitle";
	private const string kSubtitleTimeAttribute = "time";
	
	/// <summary>
	/// One parsed Subtitle element: the second in the clip at which Subtitle appears, plus the
	/// portrait resource path, which is empty when no known speaker is given.
	/// </summary>
	public class SubtitleEvent
	{
		public float Timestamp;
		public string Subtitle;
		public string SpeakerResourcePath;
		
		public SubtitleEvent(float time, string data, string speakerImage)
		{
			Timestamp = time;
			Subtitle = data;
			SpeakerResourcePath = speakerImage;
		}
	}
	
	/// <summary>
	/// Path of the portrait last fully switched to, so consecutive lines by the same speaker skip
	/// the fade.
	/// </summary>
	private string _prevSpeaker;
	private List<SubtitleEvent> _subtitles = new List<SubtitleEvent>();
	/// <summary>
	/// Running speaker-switch coroutine, kept so a newer subtitle can stop it before starting its
	/// own.
	/// </summary>
	private IEnumerator _coroutineSpeakerSwitch;
	private AudioClip _loadedClip;
	
	public bool IsPlaying {
		get { return AudioOutput.isPlaying; }
	}

	/// <summary>
	/// Releases the portrait texture loaded through the wrapper when this component goes away.
	/// </summary>
	void OnDestroy()
	{
		if (TextureSpeaker != null)
		{
			TextureSpeaker.ResourceWrapperUnload();
		}
	}
	
	/// <summary>
	/// Mission IDs without a case only log and return, so AudioOutput keeps its current clip;
	/// Campaign2A and Campaign2B share the Map2 file. Play must be called afterwards to start
	/// playback.
	/// </summary>
	public void LoadMapAudio(Mission.TypeID completedMissionID)
	{
		string xmlPath = "Data/Subtitles/";
		switch (completedMissionID)
		{
			case Mission.TypeID.Campaign1: 	xmlPath += "Map1";  break;
			
			case Mission.TypeID.Campaign2A:	
			case Mission.TypeID.Campaign2B:	xmlPath += "Map2"; 	break;
			
			case Mission.TypeID.Campaign3: 	xmlPath += "Map3";  break;
			
			case Mission.TypeID.Campaign4A: xmlPath += "Map4A";	break;
			case Mission.TypeID.Campaign4B: xmlPath += "Map4B";	break;
			
			case Mission.TypeID.Campaign5: 	xmlPath += "Map5";  break;
			
			case Mission.TypeID.Campaign6: 	xmlPath += "Map6";  break;
			
			case Mission.TypeID.Campaign7A: xmlPath += "Map7A";	break;
			case Mission.TypeID.Campaign7B: xmlPath += "Map7B";  break;
			
			case Mission.TypeID.Campaign8A: xmlPath += "Map8A";	break;
			case Mission.TypeID.Campaign8B: xmlPath += "Map8B"; break;
			
			case Mission.TypeID.Campaign9: 	xmlPath += "Map9";  break;
			
			case Mission.TypeID.Campaign10A: xmlPath += "Map10A"; break;
			case Mission.TypeID.Campaign10B: xmlPath += "Map10B"; break;
			
			default: 
			DebugBehaviour.Log("No Mission Log for this mission ID: " + completedMissionID);
				return;
		}
		
		ParseXML(xmlPath);
		
		AudioOutput.clip = _loadedClip;
	}
		
	public void LoadCutsceneAudio(Mission.TypeID completedMissionID)
	{
		string xmlPath = "Data/Subtitles/";
		switch (completedMissionID)
		{
			case Mission.TypeID.Campaign0: 	xmlPath += "Cutscene0";  break;
			case Mission.TypeID.Campaign1: 	xmlPath += "Cutscene1";  break;
			case Mission.TypeID.Campaign3: 	xmlPath += "Cutscene3";  break;
			case Mission.TypeID.Campaign5: 	xmlPath += "Cutscene5";  break;
			case Mission.TypeID.Campaign6: 	xmlPath += "Cutscene6";  break;
			case Mission.TypeID.Campaign9: 	xmlPath += "Cutscene9";  break;
			case Mission.TypeID.Campaign11A: 
			case Mission.TypeID.Campaign11B: xmlPath += "Cutscene11A"; break;
			case Mission.TypeID.Campaign11C: 
			case Mission.TypeID.Campaign11D: xmlPath += "Cutscene11C"; break;
			case Mission.TypeID.Campaign12A: xmlPath += "Cutscene12A"; break;
			case Mission.TypeID.Campaign12B: xmlPath += "Cutscene12B"; break;
		}
		
		ParseXML(xmlPath);
		
		AudioOutput.clip = _loadedClip;
	}
	
	/// <summary>
	/// Needs a clip and at least one subtitle, because the subtitle coroutine reads _subtitles[0]
	/// straight away.
	/// </summary>
	public void Play()
	{
		if(_loadedClip == null || _subtitles.Count <= 0)
		{
			return;
		}
		
		AudioOutput.Play();
		StartCoroutine(CoroutinePlayAudioWithSubtitles());
	}
	
	/// <summary>
	/// StopAllCoroutines also halts any speaker fade midway, so a fresh switch to the empty path is
	/// started afterwards to fade the portrait out.
	/// </summary>
	public void Stop()
	{
		StopAllCoroutines();
		AudioOutput.Stop();
		AudioOutput.clip = null;
		LblSubtitle.text = string.Empty;
		Resources.UnloadAsset(_loadedClip);
		
		StartCoroutine(CoroutineSwitchSpeaker(string.Empty));
	}
	
	/// <summary>
	/// Each frame compares AudioOutput.time with the next unshown timestamp, so at most one line
	/// changes per frame. With timestamps 0 and 2.5, the first line shows on the first frame and
	/// the second on the first frame where time is at least 2.5. After the last line the label
	/// stays until the clip stops, and then Stop runs.
	/// </summary>
	IEnumerator CoroutinePlayAudioWithSubtitles()
	{
		int curIndex = 0; 
		var nextEvent = _subtitles[0];
		
		while (AudioOutput.isPlaying)
		{
			if (curIndex < _subtitles.Count && AudioOutput.time >= nextEvent.Timestamp)
			{
				LblSubtitle.text = nextEvent.Subtitle;
				
				if(TextureSpeaker != null)
				{
					if (_coroutineSpeakerSwitch != null)
					{
						StopCoroutine(_coroutineSpeakerSwitch);
					}

					_coroutineSpeakerSwitch = CoroutineSwitchSpeaker(nextEvent.SpeakerResourcePath);	
					StartCoroutine(_coroutineSpeakerSwitch);
				}
								
				curIndex++;
				if (curIndex < _subtitles.Count)
					nextEvent = _subtitles[curIndex];
			}
			
			yield return null;
		}
		Stop ();
	}
	
	
	/// <summary>
	/// An empty path fades out without waiting. A non-empty path waits for the reverse fade to
	/// finish, loads the texture, then fades in. _prevSpeaker changes only when the coroutine
	/// reaches its end, so a switch stopped midway doesn't block a later switch to the same
	/// speaker.
	/// </summary>
	IEnumerator CoroutineSwitchSpeaker(string newPath)
	{
		if (TextureSpeaker == null || newPath == _prevSpeaker)
		{
			yield break;
		}
		
		if(string.IsNullOrEmpty(newPath))
		{
			TweenSpeaker.PlayReverse();	
		}
		else
		{
			yield return StartCoroutine(TweenSpeaker.CoroutinePlayReverse());
			TextureSpeaker.ResourceWrapperLoad(newPath);
			TweenSpeaker.ResetPlayForward();
		}
		
		_coroutineSpeakerSwitch = null;
		_prevSpeaker = newPath;
	}
	
	/// <summary>
	/// Maps the optional speaker attribute to an advisor portrait under kAdvisorPath, e.g.
	/// speaker="Baron" gives "Campaign/Advisors/Baron"; a missing or unknown speaker yields an
	/// empty path, which fades the portrait out.
	/// </summary>
	string GetResourcePathForSpeakerType (XElement subtitleElement)
	{		
		XAttribute speakerAttri = subtitleElement.Attribute("speaker");
		if((speakerAttri) == null) return string.Empty;
		
		switch (speakerAttri.Value)
		{
			case "Baron": return kAdvisorPath + "Baron";
			case "General": return kAdvisorPath + "Captain_Daqan";
		}
		
		return string.Empty;
	}
	
	/// <summary>
	/// Expects a root CampaignAudio element holding one Audio element, whose text is the clip's
	/// resource path, and Subtitle elements as its siblings, each with a time attribute in seconds
	/// and an optional speaker. Each failure logs a warning and returns before the subtitle list is
	/// touched.
	/// </summary>
	void ParseXML(string xmlResource)
	{
		TextAsset xmlTextBundle =(TextAsset)Resources.Load(xmlResource);
		
		if(xmlTextBundle == null)
		{
			DebugBehaviour.LogWarning("CampaignAudioLog - Unable to load XML at path: " + xmlResource);
			return;
		}
		var doc = XDocument.Load(new MemoryStream(xmlTextBundle.bytes));
		// The text asset is released as soon as its bytes are parsed.
		Resources.UnloadAsset(xmlTextBundle);
		
		if(doc == null)
		{
			DebugBehaviour.LogWarning("CampaignAudioLog - Unable to get XML document at path: " + xmlResource);
			return;	
		}
		
		XElement audioBundle = doc.Element(kParentElement);
		XElement audioLog = audioBundle.Element(kAudioElement);
		
		if(audioLog == null)
		{
			DebugBehaviour.LogWarning("CampaignAudioLog - Unable to get XML document at path: " + xmlResource);
			return;
		}
		
		_loadedClip = Resources.Load<AudioClip>(audioLog.Value);
		
		if(_loadedClip == null)
		{
			DebugBehaviour.LogWarning("CampaignAudioLog - Unable to get AudioClip for path: " + audioLog.Value);
			return;
		}
		
		_subtitles.Clear();
		float timestampResult = float.MaxValue;
		
		foreach(var subBundle in audioBundle.Elements(kSubtitleElement))
		{
			// Times parse with the invariant culture, so "1.5" means one and a half seconds in any
			// locale. When parsing fails, TryParse leaves 0, so the line is still added and sorts
			// to the start.
			if(!float.TryParse(subBundle.Attribute(kSubtitleTimeAttribute).Value, NumberStyles.Float, CultureInfo.InvariantCulture, out timestampResult))
			{
				DebugBehaviour.LogWarning("CampaignAudioLog - Unable to parse timestamp: " + subBundle.Attribute(kSubtitleTimeAttribute).Value);
			}
			
			_subtitles.Add(new SubtitleEvent(timestampResult, subBundle.Value, GetResourcePathForSpeakerType(subBundle)));
		}
		
		//sort subtitles by timestamp
		_subtitles.Sort((SubtitleEvent a, SubtitleEvent b) => { return a.Timestamp.CompareTo(b.Timestamp); });
		
		DebugBehaviour.Log("Created AudioClip: " + audioLog.Value + " Subtitles: " + _subtitles.Count + " AudioClip: " + _loadedClip);
	}
}

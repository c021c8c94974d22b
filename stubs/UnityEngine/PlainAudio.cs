// Stand-in for the Unity engine (UnityEngine): audio. Sources keep what is set on them and play nothing.
// Clips hold no sound (length 0): a sound played is over when its frame ends, unless the source loops.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		internal AudioClip()
		{
		}

		/// <summary>Seconds of sound: there is none.</summary>
		public float length { get { return 0f; } }
	}

	public sealed class AudioSource : Behaviour
	{
		AudioClip _clip;
		float _volume = 1f;
		bool _loop;
		float _panLevel = 1f;
		bool _playing;
		int _playFrame;

		public AudioClip clip
		{
			get { return _clip; }
			set { _clip = value; }
		}

		public float volume
		{
			get { return _volume; }
			set { _volume = Mathf.Clamp01(value); }
		}

		public bool loop
		{
			get { return _loop; }
			set { _loop = value; }
		}

		public float panLevel
		{
			get { return _panLevel; }
			set { _panLevel = Mathf.Clamp01(value); }
		}

		/// <summary>Seconds into the clip: its sound is over at once.</summary>
		public float time { get { return 0f; } }

		/// <summary>Played and not stopped: a looping clip until Stop, another until the frame it started in ends.</summary>
		public bool isPlaying
		{
			get { return _playing && _clip != null && (_loop || Time.frameCount == _playFrame); }
		}

		public void Play()
		{
			_playing = true;
			_playFrame = Time.frameCount;
		}

		public void Stop()
		{
			_playing = false;
		}

		/// <summary>Plays a clip over what is playing, without changing the source's clip: there is no sound.</summary>
		public void PlayOneShot(AudioClip clip)
		{
		}
	}
}

// Stand-in for the Unity engine (UnityEngine): animation and particles. They keep what is set on them and
// animate nothing; what is played is over when the frame it started in ends, so code waiting on it goes on.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Animation : Behaviour
	{
		string _playing;
		int _playFrame;

		/// <summary>Whether a clip is playing (started this frame and not stopped).</summary>
		public bool isPlaying { get { return _playing != null && Time.frameCount == _playFrame; } }

		/// <summary>Plays the default clip.</summary>
		public bool Play()
		{
			return Play(string.Empty);
		}

		public bool Play(string animation)
		{
			_playing = animation;
			_playFrame = Time.frameCount;
			return true;
		}

		public bool IsPlaying(string name)
		{
			return isPlaying && _playing == name;
		}

		public void Stop()
		{
			_playing = null;
		}
	}

	/// <summary>Parameters are kept; no state machine runs, so nothing is ever in a transition.</summary>
	public sealed class Animator : Behaviour
	{
		float _speed = 1f;
		bool _applyRootMotion;
		readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
		readonly HashSet<string> _triggers = new HashSet<string>();

		public float speed
		{
			get { return _speed; }
			set { _speed = value; }
		}

		public bool applyRootMotion
		{
			get { return _applyRootMotion; }
			set { _applyRootMotion = value; }
		}

		public void SetTrigger(string name)
		{
			_triggers.Add(name);
		}

		public void SetBool(string name, bool value)
		{
			_bools[name] = value;
		}

		public bool IsInTransition(int layerIndex)
		{
			return false;
		}
	}

	public sealed class ParticleSystem : Component
	{
		Color _startColor = Color.white;
		bool _playing;
		int _playFrame;

		public Color startColor
		{
			get { return _startColor; }
			set { _startColor = value; }
		}

		/// <summary>Playing: started this frame and not stopped.</summary>
		public bool isPlaying { get { return _playing && Time.frameCount == _playFrame; } }

		public void Play()
		{
			Play(true);
		}

		/// <summary>Plays this system and, with withChildren, the systems below it.</summary>
		public void Play(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				system._playing = true;
				system._playFrame = Time.frameCount;
			}
		}

		public void Stop()
		{
			foreach (ParticleSystem system in Systems(true))
			{
				system._playing = false;
			}
		}

		/// <summary>Removes the live particles: none are made here.</summary>
		public void Clear()
		{
		}

		/// <summary>Whether the system (or one below it) still plays.</summary>
		public bool IsAlive()
		{
			foreach (ParticleSystem system in Systems(true))
			{
				if (system.isPlaying)
				{
					return true;
				}
			}
			return false;
		}

		ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		}
	}
}

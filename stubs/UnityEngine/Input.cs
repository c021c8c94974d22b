// Stand-in for the Unity engine (UnityEngine): input. Nothing is pressed or touched unless the host feeds it
// through UnityEngine.StandIn.Engine (SetKey, SetAxis, SetTouches).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27,
		Menu = 319
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public TouchPhase phase { get; set; }
	}

	public sealed class Input
	{
		static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_pressed = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
		static Touch[] s_touches = new Touch[0];

		/// <summary>The key went down this frame.</summary>
		public static bool GetKeyDown(KeyCode key)
		{
			return s_pressed.Contains(key);
		}

		public static float GetAxis(string axisName)
		{
			float value;
			return s_axes.TryGetValue(axisName, out value) ? value : 0f;
		}

		public static int touchCount { get { return s_touches.Length; } }

		public static Touch GetTouch(int index)
		{
			return s_touches[index];
		}

		internal static void SetKey(KeyCode key, bool held)
		{
			if (held && s_held.Add(key))
			{
				s_pressed.Add(key);
			}
			else if (!held)
			{
				s_held.Remove(key);
			}
		}

		internal static void SetAxis(string axisName, float value)
		{
			s_axes[axisName] = Mathf.Clamp(value, -1f, 1f);
		}

		internal static void SetTouches(Touch[] touches)
		{
			s_touches = touches != null ? (Touch[])touches.Clone() : new Touch[0];
		}

		/// <summary>After a frame: a key pressed before it is no longer "down this frame".</summary>
		internal static void EndFrame()
		{
			s_pressed.Clear();
		}

		internal static void Clear()
		{
			s_held.Clear();
			s_pressed.Clear();
			s_axes.Clear();
			s_touches = new Touch[0];
		}
	}
}

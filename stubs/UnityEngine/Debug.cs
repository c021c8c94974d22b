// Stand-in for the Unity engine (UnityEngine): the log. Lines go to UnityEngine.StandIn.Engine's log writer
// (the console by default) and its Logged event; drawing helpers draw nothing.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public sealed class Debug
	{
		/// <summary>This player is a release build.</summary>
		public static bool isDebugBuild { get { return false; } }

		public static void Log(object message)
		{
			Engine.Log(LogType.Log, Text(message));
		}

		public static void LogWarning(object message)
		{
			Engine.Log(LogType.Warning, Text(message));
		}

		public static void LogError(object message)
		{
			Engine.Log(LogType.Error, Text(message));
		}

		public static void LogException(Exception exception)
		{
			Engine.Log(LogType.Exception, exception.ToString());
		}

		/// <summary>Draws a line in the editor's scene view: nothing here.</summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
		{
		}

		static string Text(object message)
		{
			return message != null ? message.ToString() : "Null";
		}
	}
}

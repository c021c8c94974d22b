using UnityEngine;

/// <summary>
/// The game's logging, over the engine's Debug log. As a component it also marks debug-only
/// elements of the UI, which GameUIManager turns on when IsDebugMode is true.
/// </summary>
public class DebugBehaviour : MonoBehaviour
{
	#region Logging

	public static void Log(object message)
	{
		Debug.Log(message);
	}

	public static void LogWarning(object message)
	{
		Debug.LogWarning(message);
	}

	public static void LogError(object message)
	{
		Debug.LogError(message);
	}

	#endregion

	/// <summary>
	/// True in a development build of the game (as the engine reports it), false in a release.
	/// </summary>
	public static bool IsDebugMode()
	{
		return Debug.isDebugBuild;
	}
}

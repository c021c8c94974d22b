// Stand-in for the TestFlight SDK (beta-test reporting): logging only.

using UnityEngine;

public static class TestFlightSDK
{
	/// <summary>
	/// Log a message.
	/// </summary>

	public static void Log (string message)
	{
		Debug.Log("TestFlight: " + message);
	}

	/// <summary>
	/// Log that a checkpoint was passed.
	/// </summary>

	public static void PassCheckpoint (string checkpointName)
	{
		Debug.Log("TestFlight checkpoint: " + checkpointName);
	}
}

using System;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;

/// <summary>
/// A test of the game as the host starts it: the engine stand-in reset, saves in a folder of the
/// test's own (removed afterwards), and the log handed to <see cref="OnLogged"/> rather than printed.
/// </summary>
public abstract class GameHostTest : IDisposable
{
	private readonly string _saveFolder = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));

	protected GameHostTest()
	{
		Engine.Reset();
		Engine.PersistentDataPath = _saveFolder;
		Engine.LogWriter = null;
		Engine.Logged += OnLogged;
	}

	public void Dispose()
	{
		Engine.Logged -= OnLogged;
		Engine.Reset();
		Engine.LogWriter = Console.Out;
		if (Directory.Exists(_saveFolder))
		{
			Directory.Delete(_saveFolder, true);
		}
	}

	protected abstract void OnLogged(LogType type, string message);
}

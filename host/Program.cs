// The start: runs the game the way the engine player does, on the console.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine.StandIn;

public static class Program
{
	const float kFrameTime = 1f / 30f;

	/// <summary>
	/// Options: --frames N or --seconds S (game time) to stop after that long; otherwise it runs until
	/// Application.Quit; --data FOLDER keeps settings and saves there instead of PersistentData/ beside the
	/// program. Each line on standard input (Component.Method [object]) is called between frames.
	/// </summary>
	public static int Main(string[] args)
	{
		int frames = -1;
		float value;
		for (int i = 0; i < args.Length; i += 2)
		{
			if (args[i] == "--data" && i + 1 < args.Length)
			{
				Engine.PersistentDataPath = System.IO.Path.GetFullPath(args[i + 1]);
				continue;
			}
			if (i + 1 == args.Length || !float.TryParse(args[i + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out value)
				|| (args[i] != "--frames" && args[i] != "--seconds"))
			{
				Console.Error.WriteLine("usage: Host [--frames N | --seconds S] [--data FOLDER]");
				return 1;
			}
			frames = args[i] == "--frames" ? (int)value : (int)Math.Ceiling(value / kFrameTime);
		}

		ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
		Thread reader = new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				lines.Enqueue(line);
			}
		});
		reader.IsBackground = true;
		reader.Start();

		GameHost.Start();
		Stopwatch clock = Stopwatch.StartNew();
		for (int frame = 0; frames < 0 || frame < frames; frame++)
		{
			Engine.Step(kFrameTime);
			// The typed lines reach the game between frames, once the scene's objects have started.
			string line;
			while (lines.TryDequeue(out line))
			{
				GameHost.Call(line);
			}
			if (Engine.QuitRequested)
			{
				break;
			}
			// Keep to the frame rate, so that typed lines meet the game where the user sees it.
			int wait = (int)((frame + 1) * kFrameTime * 1000 - clock.ElapsedMilliseconds);
			if (wait > 0)
			{
				Thread.Sleep(wait);
			}
		}
		return 0;
	}
}

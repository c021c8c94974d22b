using System.Collections.Generic;

/// <summary>
/// The in-game debug console. It keeps the last lines logged to it and shows them, through the
/// game's log, once it is shown; while shown, each new line is shown as it comes.
/// </summary>
public static class ConsoleNGUI
{
	private const int kMaxLines = 200;
	private const string kHeader = "---- Console ----";

	private static readonly Queue<string> _lines = new Queue<string>();
	private static bool _isShown = false;

	#region Public Methods

	public static void Log(string line)
	{
		if (_lines.Count >= kMaxLines)
		{
			_lines.Dequeue();
		}
		_lines.Enqueue(line);

		if (_isShown)
		{
			DebugBehaviour.Log(line);
		}
	}

	/// <summary>
	/// Showing writes every kept line at once; hiding stops new lines from being written.
	/// </summary>
	public static void Show(bool show)
	{
		if (show && !_isShown)
		{
			DebugBehaviour.Log(kHeader + "\n" + string.Join("\n", _lines.ToArray()));
		}
		_isShown = show;
	}

	#endregion
}

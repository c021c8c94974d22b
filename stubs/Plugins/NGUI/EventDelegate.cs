// Stand-in for the NGUI user-interface plug-in: a callback that a widget or tween calls, as the
// editor wires a method of a scene object to it.

/// <summary>
/// A method to call back with no arguments.
/// </summary>
public class EventDelegate
{
	public delegate void Callback();

	private readonly Callback _callback;

	public EventDelegate(Callback callback)
	{
		_callback = callback;
	}

	/// <summary>
	/// Calls the method.
	/// </summary>
	public void Execute()
	{
		_callback();
	}
}

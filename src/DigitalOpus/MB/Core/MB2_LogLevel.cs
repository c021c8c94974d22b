/*
 * Log verbosity levels, numbered upward from none (0) to trace (5).
 */
namespace DigitalOpus.MB.Core
{
	public enum MB2_LogLevel
	{
		none,
		error,
		warn,
		info,
		debug,
		trace
	}
}

/*
 * Validation levels, numbered upward from none (0) through quick (1) to robust (2).
 */
namespace DigitalOpus.MB.Core
{
	public enum MB2_ValidationLevel
	{
		none,
		quick,
		robust
	}
}

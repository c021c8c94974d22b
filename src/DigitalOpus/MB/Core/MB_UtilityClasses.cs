/*
 * Callback signature that passes a progress message together with a float progress value.
 */
namespace DigitalOpus.MB.Core
{
	public delegate void ProgressUpdateDelegate(string msg, float progress);
}

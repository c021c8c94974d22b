/*
 * Playback direction choices, numbered -1 for Reverse, 0 for Toggle and 1 for Forward.
 */
namespace AnimationOrTween
{
	public enum Direction
	{
		Reverse = -1,
		Toggle,
		Forward
	}
}

/*
 * Renderer kinds; meshRenderer is 0 and skinnedMeshRenderer is 1.
 */
namespace DigitalOpus.MB.Core
{
	public enum MB_RenderType
	{
		meshRenderer,
		skinnedMeshRenderer
	}
}

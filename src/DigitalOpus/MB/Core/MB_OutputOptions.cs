/*
 * Four output modes; bakeIntoPrefab is 0 here but 2 in MB2_OutputOptions, so the two enums don't
 * match by number.
 */
namespace DigitalOpus.MB.Core
{
	public enum MB_OutputOptions
	{
		bakeIntoPrefab,
		bakeMeshsInPlace,
		bakeTextureAtlasesOnly,
		bakeIntoSceneObject
	}
}

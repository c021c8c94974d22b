/*
 * Three output choices; bakeIntoSceneObject is 0, so it is the default.
 */
namespace DigitalOpus.MB.Core
{
	public enum MB2_OutputOptions
	{
		bakeIntoSceneObject,

		bakeMeshAssetsInPlace,
		
		bakeIntoPrefab
	}
}

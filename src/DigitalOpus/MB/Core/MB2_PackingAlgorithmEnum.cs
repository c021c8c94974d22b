/*
 * Two texture packer choices; UnitysPackTextures is 0, so it is the default.
 */
namespace DigitalOpus.MB.Core
{
	public enum MB2_PackingAlgorithmEnum
	{
		UnitysPackTextures,
		MeshBakerTexturePacker
	}
}

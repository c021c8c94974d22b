/*
 * Four lightmapping and UV2 choices; preserve_current_lightmapping is 0, the default value.
 */
namespace DigitalOpus.MB.Core
{
	public enum MB2_LightmapOptions
	{
		preserve_current_lightmapping,
		
		ignore_UV2,
		
		copy_UV2_unchanged,
		
		generate_new_UV2_layout	
	}
}

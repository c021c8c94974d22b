/*
 * Three object-origin choices; prefabOnly is 0, the default, and dontCare is 2.
 */
namespace DigitalOpus.MB.Core
{
   	public enum MB_ObjsToCombineTypes{
   		prefabOnly,
   		sceneObjOnly,
   		dontCare
   	}
}

/*
 * Turns only cameraToDisable off and back on around the help guide.
 */
using UnityEngine;

public class HelpDisablerCamera : HelpDisabler 
{
	public Camera cameraToDisable;
	
	public override void HelpGuideStart()
	{
		cameraToDisable.enabled = false;
	}
	
	public override void HelpGuideEnd()
	{
		cameraToDisable.enabled = true;
	}
}

/*
 * Unit animation controller that adds only a burrow trigger name constant.
 */
using UnityEngine;

public class DoomBringerSingleAnimController : UnitSingleAnimController
{
	private const string kTriggerBurrow = "TriggerBurrow";
}

/*
 * Victory point hex that adds nothing to the inherited MissionHexImportant highlight.
 */
using UnityEngine;

public class MissionHexVictoryPoint : MissionHexImportant
{
}

using UnityEngine;

/// <summary>
/// 3D model to display for selection on the 'Battle for the' screens
/// </summary>
public class GameUI3DSelectionUnit : MonoBehaviour
{
    public UnitData.UnitType UnitType;
    /// <summary>
    /// Camera target for close-up popups on selection screens.
    /// </summary>
    public Transform CameraTransformClose; // Where to move the camera for 'close' popups (like the rune golem's info on the faction intro screen)
}

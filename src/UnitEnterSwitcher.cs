using UnityEngine;

/// <summary>
/// Marks the collider of a building's geometry standing on a hex, found by HexBoard.TryGetSwitcher
/// with a ray cast down onto the hex. Razing a building switches the geometry under it: its
/// children are hidden and the razed model is added in their place. A stronghold's banner
/// (SkirmishStronghold) sits below it.
/// </summary>
public class UnitEnterSwitcher : MonoBehaviour
{
}

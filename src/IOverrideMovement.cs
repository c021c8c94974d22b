using System.Collections;

/// <summary>
/// OverridesMovement takes source and destination hexes, while the coroutine takes the unit and
/// destination.
/// </summary>
public interface IOverrideMovement
{
    // Should return true if the destination could be overriden, otherwise false
    bool OverridesMovement(HexController hexSource, HexController hexDestination);

    // Do whatever it takes to execute a movement over from a hex
    IEnumerator CoroutineOverrideMovement(UnitController unit, HexController destination);
}

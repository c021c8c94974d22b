using System.Collections;

/// <summary>
/// Offers a coroutine run as a unit completes entering, and an immediate apply.
/// </summary>
public interface ITerrainEnteredEffect
{
	// The IEnumerator's return value is ignored by the caller
	IEnumerator CoroutineUnitCompletedEnter(UnitController unit);
	// Can immediately apply the effect
	void ApplyEnterEffect(UnitController unit);
}

/**
 * An interface for applying or removing Lore card's effects to a specific target.
 */
public interface ILoreTarget<T>
{
    /// <summary>
    /// Stored separately from the argument that ApplyToTarget and RemoveFromTarget receive. Both
    /// methods may decline to act, so a call does not guarantee a modifier was added or removed.
    /// </summary>
    T Target { get; set; }

	/**
     * Checks if an effect should be applied to a target, usually it will accept a target of type player
     * or unit, and use it's internal logic to determine if it should be applied, and if so it should apply
     * some type of modifier to the target.
     */
    void ApplyToTarget(T target);

	/**
     * Checks if an effect should be removed from a target, usually it will accept a target of type player
     * or unit, and use its internal logic to determine if it should be removed, and if so it should remove
     * some type of modifier from the target.  This should have the opposite effect of ApplyToTarget.
     */
    void RemoveFromTarget(T target);
}

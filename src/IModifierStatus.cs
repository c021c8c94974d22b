using UnityEngine;

public interface IModifierStatus
{
    /// <summary>
    /// A status name and icon shown alongside how to remove it.
    /// </summary>
    string StatusName { get; }

    string StatusIcon { get; }

    string RemoveInstructions { get; }

    GameObject GetGameObject();

    // Remove any persistent game effect this status has
    void RemoveStatusEffect();

    // How much Lore it costs to remove this
    int LoreCostToRemove();
}

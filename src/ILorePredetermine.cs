/// <summary>
/// Lore card contract needing only Reset, unlike ILoreAdhoc, which also scores.
/// </summary>
public interface ILorePredetermine
{
    void Reset();
}

/// <summary>
/// A modifier source that can word its title and description per target.
/// </summary>
public interface IModifierSourceAltDescription : IModifierSource
{
    string GetModifierDescriptionTarget(IModifierTarget target);

    string GetModifierTitleTarget(IModifierTarget target);
}

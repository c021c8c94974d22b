/// <summary>
/// Names the three factions, Daqan, Uthuk and Bandit, numbered 0 to 2.
/// </summary>
public enum Faction
{
    Daqan,
    Uthuk,
    Bandit,
}

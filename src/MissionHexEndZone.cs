/// <summary>
/// Highlighted hex with no added logic; WinCondition10ADefense attaches it to every row-zero hex.
/// </summary>
public class MissionHexEndZone : MissionHexImportant
{
}

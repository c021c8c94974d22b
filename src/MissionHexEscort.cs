/// <summary>
/// Plain mission hex whose only behaviour is MissionHexBase's empty InitializeHex.
/// </summary>
public class MissionHexEscort : MissionHexBase
{
}

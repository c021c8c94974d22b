/// <summary>
/// Modifier duration choices; Infinite is 0, so it is the default value.
/// </summary>
public enum ModifierDuration
{
	Infinite,
	TurnCycle,
	Player,
	SingleCombat
}

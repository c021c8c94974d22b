/// <summary>
/// Modifier timing points numbered in declaration order; Invalid is 0, so a default value is
/// Invalid, and CombatBegin is last at 20.
/// </summary>
public enum ModifierTiming
{
	Invalid,
	PreRoll,
	PostRoll,
	PreResolution,
	PostResolution,
	PreDamage,
	Damage,
	PostDamage,
	PreRetreat,
	Retreat,
	PostRetreat,
	PreLore,
	Lore,
	PostLore,
	Miss,
	PreAdvance,
	PostAdvance,
	PreCounterAttack,
	PostCounterAttack,
	CombatDone,
	CombatBegin
}

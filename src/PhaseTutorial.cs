/// <summary>
/// Base of the scripted tutorial phases. Lore cards and the lore area check for it (`is
/// PhaseTutorial`) to loosen or block their rules while the tutorial runs.
/// </summary>
public abstract class PhaseTutorial : PhaseBase
{
}

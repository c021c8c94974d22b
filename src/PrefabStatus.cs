/// <summary>
/// Prefab states, numbered from Default (0) through WaitDestroyTime (8).
/// </summary>
public enum PrefabStatus
{
	Default,
	FadeIn,
	WaitHandle,
	FadeInMoveToTarget,
	MoveToTarget,
	CollisionEnter,
	FadeOut,
	Destroy,
	WaitDestroyTime
}

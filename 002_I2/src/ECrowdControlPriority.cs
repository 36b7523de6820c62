/// <summary>
/// Crowd-control effects ordered by value, bounded by MIN (0) and MAX (8).
/// </summary>
public enum ECrowdControlPriority
{
	MIN = 0,
	BLIND,
	FEARED,
	STUNNED,
	MAGNETIZED,
	KNOCKED_IN_AIR,
	TRAPPED_IN_TORNADO,
	ANIMATION_STOPPED,
	MAX
}

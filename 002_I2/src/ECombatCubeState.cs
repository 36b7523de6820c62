/// <summary>
/// Combat cube states: active, active after being inactive, inactive, and completed.
/// </summary>
public enum ECombatCubeState
{
	STATE_ACTIVE,
	STATE_ACTIVE_FROM_INACTIVE,
	STATE_INACTIVE,
	STATE_COMPLETED
}

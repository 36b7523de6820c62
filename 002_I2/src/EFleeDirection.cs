/// <summary>
/// Rotation direction for fleeing: NONE, CLOCKWISE or COUNTER_CLOCKWISE.
/// </summary>
public enum EFleeDirection
{
	NONE,
	CLOCKWISE,
	COUNTER_CLOCKWISE
}

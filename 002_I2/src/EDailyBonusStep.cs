/// <summary>
/// Daily bonus steps STEP_CHOOSE, STEP_WAIT and STEP_PICKUP, numbered 0 to 2.
/// </summary>
public enum EDailyBonusStep
{
	STEP_CHOOSE,
	STEP_WAIT,
	STEP_PICKUP,
}

/// <summary>
/// Debug display sections; None is 0 and Total, the last value, is 9.
/// </summary>
public enum EDebugDisplaySection
{
	None,
	System,
	Time,
	KnightEquipmentInfo,
	CombatInfo,
	GeneralDebug,
	Video,
	LegoID,
	Tutorial,
	Total
}

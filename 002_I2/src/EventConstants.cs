/// <summary>
/// Messenger event names.
/// </summary>
public static class EventConstants
{
	public const string ON_COMBAT_END = "OnCombatEnd";
}

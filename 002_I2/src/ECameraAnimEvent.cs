/// <summary>
/// Camera animation events; OpenZoneGate is the only value, equal to 0.
/// </summary>
public enum ECameraAnimEvent
{
	OpenZoneGate
}

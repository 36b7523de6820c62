/// <summary>
/// Blueprint kinds Equipment and Vehicle; Count equals two, their number.
/// </summary>
public enum EBlueprintType
{
    Equipment,
    Vehicle,
	Count
}

/// <summary>
/// Currency kinds; MemoryBit is set explicitly to 2 and Count to 3.
/// </summary>
public enum ECurrencyType
{
	MemoryBit = 2,

	Count = 3,
}

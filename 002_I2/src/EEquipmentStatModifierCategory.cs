/// <summary>
/// Stat modifier category; None is -1, so Defense is 0 and Attack is 1.
/// </summary>
public enum EEquipmentStatModifierCategory
{
	None = -1,
	Defense,
	Attack
}

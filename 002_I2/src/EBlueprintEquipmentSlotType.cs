/// <summary>
/// Four equipment slots for blueprints; Count equals four, the slot total.
/// </summary>
public enum EBlueprintEquipmentSlotType
{
    Helmet,
    ShoulderPads,
    Armor,
    Weapon,
	Count
}

/// <summary>
/// Identifies one of three vehicle part positions, numbered 0 to 2.
/// </summary>
public enum EBlueprintVehiclePartType
{
    VehiclePart1,
    VehiclePart2,
    VehiclePart3
}

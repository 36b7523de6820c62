/// <summary>
/// Holds power data with no fields of its own; everything it carries comes from PowerData.
/// </summary>
public class MagicAntiEvilUltraArmorUpgradeData : PowerData
{
}

/// <summary>
/// Power data for the flash cannon, adding nothing to PowerData.
/// </summary>
public class FlashCannonData : PowerData {}

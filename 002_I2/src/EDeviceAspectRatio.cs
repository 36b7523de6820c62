/// <summary>
/// Device aspect ratios from 4:3 up to 16:9, with None as 0.
/// </summary>
public enum EDeviceAspectRatio
{
	None,
	Ratio_4_3,
	Ratio_3_2,
	Ratio_16_10,
	Ratio_16_9
}

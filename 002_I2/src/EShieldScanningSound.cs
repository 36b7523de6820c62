/// <summary>
/// String keys for the shield scanning sounds, from scan activation through shield found, lost,
/// rising, scanning and downloading to button click, PowerVO and power activation cues.
/// </summary>
public class EShieldScanningSound
{
	public static string SCAN_ACTIVATED = "ScanActivated";
	public static string SHIELD_FOUND = "ShieldFound";
	public static string SHIELD_LOST = "ShieldLost";
	public static string SHIELD_RISING = "ShieldRising";
	public static string SHIELD_SCANNING = "ShieldScanning";
	public static string SHIELD_DOWNLOADING = "ShieldDownloading";
	public static string BUTTON_CLICK = "ButtonClick";
	public static string POWER_VO = "PowerVO";
	public static string POWER_ACTIVATED = "PowerActivated";
}

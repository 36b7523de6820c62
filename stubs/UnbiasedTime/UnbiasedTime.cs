// Stand-in for the UnbiasedTime plug-in (cheat-proof device time): here the device clock, which DeviceClockStandIn may move on.
using System;

public class UnbiasedTime
{
	private static readonly UnbiasedTime mInstance = new UnbiasedTime();

	public static UnbiasedTime Instance { get { return mInstance; } }

	public DateTime Now() { return DateTime.Now + DeviceClockStandIn.sAhead; }
	public DateTime UtcNow() { return DateTime.UtcNow + DeviceClockStandIn.sAhead; }
}

// The stand-in's own entry (no plug-in API): the device's time goes on at once, as for a player who comes back that much
// later; a new engine world (PlayerLoopStandIn.Reset) puts it back.
public static class DeviceClockStandIn
{
	internal static TimeSpan sAhead;
	public static void Pass(TimeSpan aTime) { sAhead += aTime; }
}

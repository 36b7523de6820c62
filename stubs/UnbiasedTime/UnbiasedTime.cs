// Stand-in for the UnbiasedTime plug-in (cheat-proof device time): here simply the device clock.
using System;

public class UnbiasedTime
{
	private static readonly UnbiasedTime mInstance = new UnbiasedTime();

	public static UnbiasedTime Instance { get { return mInstance; } }

	public DateTime Now() { return DateTime.Now; }
	public DateTime UtcNow() { return DateTime.UtcNow; }
}

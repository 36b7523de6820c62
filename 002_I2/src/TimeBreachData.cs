/*
 * Tuning for time breach: a clock FX, a per-enemy slow FX, the delay before enemies stop, and the
 * appear sound linkage.
 */
using FrimaEngine;
using UnityEngine;

public class TimeBreachData : PowerData
{
	public RData m_TimeFX;

	public RData m_SlowFX;

	public float m_DelayBeforeStop = 3f;

	public string m_AppearSfxLinkage = "Clock_Appears";

	public TimeBreachData()
	{
	}
}

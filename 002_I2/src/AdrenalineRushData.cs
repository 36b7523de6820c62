/*
 * Tunable values for the adrenaline rush: halo effect, speed bonus and heal ticks.
 */
using UnityEngine;
using FrimaEngine;

public class AdrenalineRushData : PowerData
{
	public RData	m_FX_AdrenalineRushHalo = null;
	public float	m_IncreaseSpeedPercent 	= 0.1f;
	public float	m_TickDuration			= 1.0f;
	public float	m_HealingPerTick		= 0.3f;
};

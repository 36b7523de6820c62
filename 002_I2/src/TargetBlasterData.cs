/*
 * Tuning data for the target blaster: marker and glow FX, how strongly targets are debuffed, and
 * how long the glow lasts.
 */
using System;
using FrimaEngine;
using UnityEngine;

public class TargetBlasterData : PowerData
{
	public RData m_FX_TargetBlaster_UI;

	public RData m_FX_TargetBlaster_Glow;

	[Range(0f, 1f)]
	public float m_DamageMultiplierPercentage = 0.4f;

	public float m_GlowDuration = 2f;

	public TargetBlasterData()
	{
	}
}

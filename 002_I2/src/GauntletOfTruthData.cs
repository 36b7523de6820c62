/*
 * Tuning for Gauntlet of Truth: activation and glow FX, and the damage multiplier applied to
 * enemies.
 */
using FrimaEngine;
using UnityEngine;

public class GauntletOfTruthData : PowerData
{
	public RData m_ActivateFX;
	public RData m_GlowFX;
	public float m_DamageMultiplier;
}

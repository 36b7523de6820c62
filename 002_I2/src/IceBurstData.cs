/*
 * Tuning for Ice Burst: effects, pulse count, ring radius, explosion delay, damage inputs, stun
 * length and sound delays.
 */
using FrimaEngine;

public class IceBurstData : PowerData {
	public RData m_ExplosionFX;
	public RData m_GroundPulseFX;
	public RData m_ActivationFX;

	public int m_FlatDamageExplosion = 100;
	/// <summary>
	/// Sets how many bursts ring the caster and how many slots the burst array gets.
	/// </summary>
	public int m_NbOfPulses = 5;
	public float m_StunDuration = 4.0f;
	public float m_ExplosionAttackPercent = 5.0f;
	public float m_ExplosionCooldown = 3.0f;
	public float m_CircleRadius = 8.0f;
	public float m_ExplosionDiameter = 2.0f;
	public float m_PopAnimSpeedMultiplier = 0.3f;
	public float m_WaitAppearSfx = 0.5f;
	public float m_WaitExplosionSfx = 1.0f;
}

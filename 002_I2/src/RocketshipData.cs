/*
 * Rocketship settings: three effect resources, flat and attack-power damage inputs, slow strength,
 * and the slow and damage zone sizes.
 */
using FrimaEngine;
using UnityEngine;

public class RocketshipData : PowerData
{
	public RData m_RocketFX;

	public RData m_SlowFX;

	public RData m_BigSlowFX;

	public int m_FlatDamage = 100;

	public float m_AttackPowerPercent = 4f;

	public float m_SlowEffectPercent = 0.15f;

	public float m_SlowZoneDiameter = 4f;

	public float m_DamageZoneDiameter = 3f;
}

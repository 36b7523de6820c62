/*
 * Holds the flame spider's tuning: fire trail effect and timing, attack cooldown and explosion
 * radius.
 */
using UnityEngine;
using FrimaEngine;

public class SpiderFlamewalkerData : EnemyData
{
	public RData m_FireTrail;
	public float m_AttackCooldown;
	public float m_ExplosionRadius;
	public float m_FireTrailStartDelay;
	public float m_FireTrailHitFrequency;
	public float m_FireTrailDuration;
}

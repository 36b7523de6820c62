/*
 * Tuning for the cyclonic strike: spawn and orbit geometry, fist speeds, hit rate, knockback,
 * damage inputs, explosion and fist heights, and effect assets.
 */
using UnityEngine;
using FrimaEngine;

public class CyclonicStrikeData : PowerData 
{
	public float m_SpawnDistance = 2f;
	public float m_RotationRadius = 3f;
	public float m_FistSpeed = 5f;
	public float m_FistRotationSpeed = 4f;
	public float m_RotationOffset = -30f;
	public float m_LoopingSfxSpawnOutDelay = 1f;

	/// <summary>
	/// Minimum seconds between hits from one fist, enforced by CyclonicStrikeFist.
	/// </summary>
	public float m_HitRateInSec = 1f;
	public float m_KnockbackForce = 50f;

	public int m_FlatBaseDamage = 50;
	public float m_AttackPowerPercent = 1.5f;

	public float m_FistExplosionHeight = 3f;
	public float m_FistHeight = 0.5f;

	public RData m_FistFX;
	public RData m_HitFX;
	public RData m_SpawnFX;
}

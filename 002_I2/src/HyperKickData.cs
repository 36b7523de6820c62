/*
 * Tuning for Hyper Kick: effects, projectile speed, knock-up force, time between projectiles,
 * trail delay and damage inputs.
 */
using UnityEngine;
using FrimaEngine;

public class HyperKickData : PowerData {
	public RData m_AuraFX;
	public RData m_ExplosionFX;
	public RData m_LandingFX;
	public RData m_ProjectileLeftFX;
	public RData m_ProjectileRightFX;

	public Color m_WeaponFXColor = Color.red;

	public float m_ProjectileSpeed = 15.0f;
	public float m_KickRadius = 1.0f; // How wide the projectile radius is
	public float m_KnockUpStrength = 30.0f;
	/// <summary>
	/// Minimum seconds between two projectiles spawned from hits.
	/// </summary>
	public float m_ProjectileCooldown = 2.0f;
	public float m_ProjectileTrailDelay = 1.0f;

	public int m_FlatBaseDamage = 26;
	public float m_AttackPowerModifier = 4.0f;
}

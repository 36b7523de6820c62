/*
 * Tuning for the two orbiting swords: rotation speeds in degrees per second, HitRate in seconds
 * between hit checks, and damage and knockback per hit.
 */
using FrimaEngine;

public class SwordTornadoData : PowerData
{
	public int m_FlatBaseDamage = 10;
	public float AttackPowerPercent = 10;
	public float KnockbackForce = 15;
	public float MaxRotationAroundPlayerSpeed = 420;
	public float MaxRotationAroundSelfSpeed = 775;
	public float RotationsAcceleration = 200;
	public float HitRate = 0.5f;

	public RData ImpactFX;
}

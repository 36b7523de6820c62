/*
 * Serialized tuning for phase two: life-leech regen, cooldown and speed; vortex cooldown,
 * duration, speed multiplier (negative by default) and damage rate; and clone cooldown, projectile
 * speed, shot interval, hits to vanish and count.
 */
using System;

[Serializable]
public class JestroPhase2Data
{
	public float LifeLeechRegenPercentage = 0.03f;

	public float LifeLeechCooldown = 3f;

	public float LifeLeechProjectileSpeed = 6f;

	public float VortexCooldown = 10f;

	public float VortexDuration = 5f;

	public float VortexSpeedMultiplier = -0.3f;

	public float VortexDamageFrequency = 2f;

	public float CloneCooldown = 15f;

	public float CloneProjectileSpeed = 4.5f;

	public int CloneHitToVanish = 10;

	public float CloneShootCooldown = 4f;

	public int CloneCount = 4;
}

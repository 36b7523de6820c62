/*
 * Serialized tuning for phase one: fire projectile cooldown, burn and speed, plus the summon
 * cooldown and enemy count range, with SummonEnemyMax inclusive.
 */
using System;

[Serializable]
public class JestroPhase1Data
{
	public float SummonEnemyEliteChance;

	public float FireProjectileCooldown = 3f;

	public float FireProjectileBurnDuration = 4f;

	public float FireProjectileBurnFrequency = 0.8f;

	public float FireProjectileSpeed = 6f;

	public float SummonEnemyCooldown = 15f;

	public int SummonEnemyMin = 2;

	public int SummonEnemyMax = 5;
}

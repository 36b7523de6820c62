/*
 * Serialized tuning for phase three: fire projectile, enemy summon, clone and fire nova values.
 * JestroPhase3 reads SummonEnemyMin and SummonEnemyMax (max inclusive) for its summons, but takes
 * its action cooldowns from its own fields.
 */
using System;

[Serializable]
public class JestroPhase3Data
{
	public float SummonEnemyEliteChance;

	public float FireProjectileCooldown = 2f;

	public float FireProjectileBurnDuration = 4f;

	public float FireProjectileBurnFrequency = 0.8f;

	public float FireProjectileSpeed = 6f;

	public float SummonEnemyCooldown = 15f;

	public int SummonEnemyMin = 2;

	public int SummonEnemyMax = 4;

	public float CloneCooldown = 15f;

	public float CloneProjectileSpeed = 4.5f;

	public int CloneHitToVanish = 10;

	public float CloneShootCooldown = 4f;

	public int CloneCount = 4;

	public float FireNovaCooldown = 15f;

	public float FireNovaChargeTime = 7f;

	public float FireNovaFailedStunTime = 5f;

	public int FireNovaDmaAmountToStop = 150;
}

/*
 * Serializable settings for one enemy wave: spawn count, spacing, next-wave delay, enemy choices
 * and advance condition.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class InitialEnemyWave
{
	public int QuantityToSpawn;
	public float DelayBetweenSpawn;
	public float NextWaveDelay = 5.0f;
	public List<EnemySpawnData> EnemyInfo;
	public ENextWaveCondition NextWaveCondition;
}

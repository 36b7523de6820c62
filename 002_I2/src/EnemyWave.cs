/*
 * Serializable inspector data describing enemy spawn entries and the parameters of one enemy wave.
 */
using UnityEngine;
using System.Collections.Generic;
using FrimaEngine;

[System.Serializable]
public class EnemySpawn
{
    public EEnemy Enemy;
    public float Probability;

    public bool CanSpawnArroundPlayer;
    public bool CanSpawnInSpawnPoint;
}

[System.Serializable]
public class EnemyWave
{
    public float ExtraHeight;

    public EWaveType WaveType;
    public float DelayBetweenSpawn;

    public float NextWaveDelay = 5;

    public ENextWaveCondition NextWaveCondition;

    public List<EEnemy> EnemyToSpawnAroundPlayer;
    public float SpawnRadius = 4;

    /// <summary>
    /// Read together with EnemyToSpawnAroundPlayer, per the existing note.
    /// </summary>
    public int QuantityToSpawn;       // Only use when have EnemyToSpawnAroundPlayer
    public List<EnemySpawnData> EnemyInfo;
}

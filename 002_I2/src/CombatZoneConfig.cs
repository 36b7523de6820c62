/*
 * Describes one combat zone as serializable data: the enemies present on entry, a list of waves,
 * and the music to play during and between fights. The query methods decide whether the zone holds
 * a real fight by ignoring NONE entries. Random generation leaves those entries in place for slots
 * that did not spawn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FrimaEngine;

/// <summary>
/// @note definition of a combatzone
/// 
/// The combat zone can have :
/// -- Initial enemy spawn
/// -- Multiple enemy wave spawn
/// </summary>
[Serializable]
public class CombatZoneConfig
{
    public bool m_UseBattleCamAnyway = false;
    // Initial enemies to spawn when entering the zone
    public List<EEnemy> m_InitialEnemyList = new List<EEnemy>();
    // Waves of enemies to spawn
    public List<EnemyWave> m_EnemyWaveList = new List<EnemyWave>();

    // Music of the combat zone
    public EMusic m_MusicToPlay = EMusic.BattleMusic;
    public EMusic m_MusicToPlayBetweenBattle = EMusic.InBetweenBattleMusic;

    /// <summary>
    /// True as soon as any initial entry is not NONE; an empty list or a list of only NONE gives
    /// false.
    /// </summary>
    public bool HasInitialSpawn()
    {
        foreach (EEnemy _enemyType in m_InitialEnemyList)
        {
            if (_enemyType != EEnemy.NONE)
                return true;
        }
        return false;
    }

    /// <summary>
    /// A spawn-point wave counts only when QuantityToSpawn is non-zero and one of its EnemyInfo
    /// entries is not NONE. Any other wave type is judged by its EnemyToSpawnAroundPlayer list.
    /// Example: a spawn-point wave with quantity 0 plus an around-player wave holding only NONE
    /// gives false.
    /// </summary>
    public bool HasWave()
    {
        if (m_EnemyWaveList.Count == 0)
            return false;

        for (int _waveIndex = 0; _waveIndex < m_EnemyWaveList.Count; _waveIndex++)
        {
            if (m_EnemyWaveList[_waveIndex].WaveType == EWaveType.USE_SPAWN_POINTS)
            {
                if (m_EnemyWaveList[_waveIndex].QuantityToSpawn == 0)
                    continue;

                for (int _enemyIndex = 0; _enemyIndex < m_EnemyWaveList[_waveIndex].EnemyInfo.Count; _enemyIndex++)
                {
                    if (m_EnemyWaveList[_waveIndex].EnemyInfo[_enemyIndex].Enemy != EEnemy.NONE)
                        return true;
                }
            }
            else
            {
                if (m_EnemyWaveList[_waveIndex].EnemyToSpawnAroundPlayer.Count == 0)
                    continue;

                for (int _enemyIndex = 0; _enemyIndex < m_EnemyWaveList[_waveIndex].EnemyToSpawnAroundPlayer.Count; _enemyIndex++)
                {
                    if (m_EnemyWaveList[_waveIndex].EnemyToSpawnAroundPlayer[_enemyIndex] != EEnemy.NONE)
                        return true;
                }
            }
        }
        return false;
    }

    public bool HasFight()
    {
        return HasInitialSpawn() || HasWave();
    }

    /// <summary>
    /// Returns the first non-NONE initial enemy whose EnemyData has an intro cutscene, or null.
    /// Wave enemies are never considered.
    /// </summary>
    public EnemyData GetEnemyWithDialog()
    {
        foreach (EEnemy _enemyType in m_InitialEnemyList)
        {
            if (_enemyType != EEnemy.NONE)
            {
                EnemyData _enemyData = EEnemyMap.GetValue(_enemyType).target as EnemyData;
                if (!RData.IsNullOrEmpty(_enemyData.m_IntroCutScene))
                    return _enemyData;
            }
        }

        return null;
    }
}

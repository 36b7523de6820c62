/*
 * Enemy asset that extends the shared character values with a visual reference, a localized name,
 * preload lists, memory bit drop settings, boss intro and outro cutscenes and a size, plus a
 * progression table loaded lazily from a resource reference.
 */
using System;
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;

public class EnemyData : CharacterData
{
    public RData VisualReference;
    public string Name;
    public LocalizationID m_NameLocID;
    public List<PreloadingData> ToPreload;

    public List<EnemyPreloadingData> EnemiesToPreload;
    public List<EPower> PowerToPreload;
    
    public int MemoryBitDropMin = 2;
    public int MemoryBitDropMax = 4;
    [Range(0.0f, 1.0f)]
    public float m_MemoryBitDropRate = 0.5f;
    public float m_SpawningWaitingTime = 0.5f;
    
    public RData m_ProgressionTableData;
    private EnemyProgressionTable m_ProgressionTable;
    /// <summary>
    /// Casts m_ProgressionTableData.target to EnemyProgressionTable on first access and caches it;
    /// a target of another type gives null, so the cast runs again on each read.
    /// </summary>
    public EnemyProgressionTable ProgressionTable
    {
        get
        {
            if (m_ProgressionTable == null)
            m_ProgressionTable = m_ProgressionTableData.target as EnemyProgressionTable;
            return m_ProgressionTable;
        }
    }

    public bool m_IsBoss;
    public RData m_IntroCutScene;
    public RData m_OutroCutScene;

    public EEnemySize m_EnemySize;
}

/*
 * Top-level save record: initialization flag, version and timestamp, then progression, fortrex map
 * position, inventory, options, tutorial and analytics data.
 */
using UnityEngine;
using System;

[Serializable]
public struct SaveGameData
{
    public bool m_Initialized;
    public int m_SaveVersion;
    public DateTime m_SaveTimeStamp;

    public ProgressionSaveData m_ProgressionData;
    public Vector3 m_WorldMapFortrexPosition;
    public InventoryData m_InventoryData;
    public OptionsData m_OptionsData;
    public TutorialData m_TutorialData;
    public AnalyticsData m_AnalyticsData;
}

/*
 * Power save state: per-power entries, scan energy, and the last energy check stored as a long.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public struct PowerProgressionSaveData
{
    public List<PowerProgressionData> m_PowerProgressionList;
    public float m_ScanEnergy;
    public long m_LastEnergyCheck;
}

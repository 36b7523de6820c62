/*
 * Zone save state: a per-zone flag array, a touch point video timer, and a first-serialization
 * flag.
 */
using UnityEngine;
using System;

[Serializable]
public struct ZoneProgressionSaveData
{
    public SingleZoneProgressionSaveData[] m_AllZoneProgression;
    public PersistentTimer m_TouchPointVideoTimer;
    public bool m_FirstTimesSerialized;
}

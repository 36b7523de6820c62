/*
 * Vehicle part save state: level, built and placed flags, and an upgrade timer.
 */
using UnityEngine;
using System;

[Serializable]
public struct VehiclePartProgressionSaveData
{
    public int m_Level;
    public bool m_IsBuilded;
    public bool m_IsPlacedOnVehicle;
    public PersistentTimer m_UpgradeTimer;
}

/*
 * Serializable garage save state holding a list of vehicle progression records.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public struct GarageProgressionSaveData
{
    public List<VehicleProgressionSaveData> m_VehicleProgression;
}

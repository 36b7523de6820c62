/*
 * Save shape for equipment: per knight, identified by an int rather than an EKnightType, a list of
 * entries each holding a level, a paid-blueprint flag, a ready-to-collect flag and an upgrade
 * timer.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public struct EquipmentData
{
    public int m_Level;
    public bool m_BlueprintCostPaidForNextTier;
    public bool m_IsUpgradeReadyToCollect;
    public PersistentTimer m_UpgradeTimer;
}

[Serializable]
public struct EquipmentProgressionKnightData
{
    public int m_KnightType;
    public List<EquipmentData> m_EquipmentData;
}

[Serializable]
public struct EquipmentProgressionSaveData
{
    public List<EquipmentProgressionKnightData> m_EquipmentKnightData;
}

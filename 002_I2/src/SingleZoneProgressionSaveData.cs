/*
 * Per-zone save flags: whether the zone is unlocked and whether its touch point is ready.
 */
using UnityEngine;
using System;

[Serializable]
public struct SingleZoneProgressionSaveData
{
    public bool m_IsZoneUnlocked;
    public bool m_IsTouchPointReady;
}

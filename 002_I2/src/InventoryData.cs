/*
 * Inventory save record; earned and spent memory bits are kept as separate unsigned totals.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public struct InventoryData
{
    public uint m_EarnedMemoryBits;
    public uint m_SpentMemoryBits;

    public EPower[] m_EquippedPowerList;
    public List<BlueprintData> m_BlueprintData;
}

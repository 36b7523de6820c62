/*
 * Holds upgrade progression for four equipment slots, indexed by slot type, and tracks whether any
 * slot has received next-level data since construction or the last Reset.
 */
using UnityEngine;
using FrimaEngine;
using System;

[Serializable]
public class KnightEquipmentProgression
{
    [SerializeField]
    public KnightEquipmentProgressionData[] ProgressionByEquipmentSlot = new KnightEquipmentProgressionData[4];

    private bool mIsInitialized = false;


    public bool IsInitialized
    {
        get { return this.mIsInitialized; }
    }


    public KnightEquipmentProgression()
    {
        for (int i = 0; i < this.ProgressionByEquipmentSlot.Length; ++i)
        {
            this.ProgressionByEquipmentSlot[i] = new KnightEquipmentProgressionData();
        }
    }


    public void Reset()
    {
        // Clears every slot's data but keeps the same slot objects.
        mIsInitialized = false;

        foreach (KnightEquipmentProgressionData progression in ProgressionByEquipmentSlot)
        {
            progression.ResetProgression();
        }
    }


    public void UpdateNextLevelProgression(EBlueprintEquipmentSlotType aSlotType, ItemProgressionEntry aNextLevelEntry, int aMaxLevel)
    {
        // The slot enum value is used directly as the array index, so it must fall within the
        // array's bounds, 0 to 3 as constructed.
        ProgressionByEquipmentSlot[(int)aSlotType].UpdateNextLevelData(aNextLevelEntry, aMaxLevel);
        mIsInitialized = true;
    }
}

/*
 * Blueprint items: the base constructor tags each one as EItemType.Blueprint, each subclass
 * constructor sets its blueprint kind, and UpdateMaxStackSize recomputes m_MaxStackSize when
 * called.
 */
using UnityEngine;

public abstract class Blueprint : Item
{
    // ReadOnly
    [ReadOnlyAttribute]
    public EBlueprintType m_BlueprintType;
    public string m_FlashSpriteName;

    public Blueprint()
    {
        m_ItemType = EItemType.Blueprint;
    }

    public abstract void UpdateMaxStackSize();
}

public class EquipmentBlueprint : Blueprint
{ 
    public override void UpdateMaxStackSize()
    {
        // The cap is the total number of blueprints that the progression manager reports as needed
        // to take this slot to max level for m_Knight.
        m_MaxStackSize = ProgressionManager.EquipmentProgressionManager.GetTotalBlueprintNecessaryUntilMaxLevel(m_SlotType, m_Knight);
    }

    public EBlueprintEquipmentSlotType m_SlotType;

    public EquipmentBlueprint()
    {
        m_BlueprintType = EBlueprintType.Equipment;
    }
}

public class VehicleBlueprint : Blueprint
{
    /// <summary>
    /// Leaves m_MaxStackSize unchanged.
    /// </summary>
    public override void UpdateMaxStackSize()
    {
    }

    public EBlueprintVehiclePartType m_VehiclePartType;

    public VehicleBlueprint()
    {
        m_BlueprintType = EBlueprintType.Vehicle;
    }
}

/*
 * Screen tutorial step that, unless PowerToSelect is NONE, sets the power shown as unlocked, and
 * clears the equipped power before the normal screen-step initialization. Its mission data comes
 * from the MissionStep reference and is null when that target is not MissionData.
 */
using FrimaEngine;
using UnityEngine;
using UnityEngine.UI;

public class PowerSelectorCollectionTutorialStep : ScreenTutorialStep
{
    public EPower PowerToSelect;
    public RData MissionStep;


    public override MissionData GetCurrentMissionData()
    {
        MissionData mission = MissionStep.target as MissionData;
        return mission;
    }
    public override void Init()
    {
        if (PowerToSelect != EPower.NONE)
        {
            PowerSelectorManager.PowerUnlocked = PowerUtil.GetPowerData(PowerToSelect);
        }

        MonoSingleton<InventoryManager>.Instance.ClearEquipedPower();
        base.Init();
    }
}

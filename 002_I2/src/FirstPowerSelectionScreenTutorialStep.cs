/*
 * Screen tutorial step that clears the equipped power through the inventory manager before the
 * normal screen-step initialization.
 */
using FrimaEngine;
using UnityEngine;
using UnityEngine.UI;

public class FirstPowerSelectionScreenTutorialStep : ScreenTutorialStep
{
    public FirstPowerSelectionScreenTutorialStep()
        : base()
    {
    }

    public override void Init()
    {
        MonoSingleton<InventoryManager>.Instance.ClearEquipedPower();
        base.Init();
    }
}

/*
 * Tutorial step that completes when an equipment upgrade reaches level 5. It subscribes to
 * upgrade-ready events during button setup and unsubscribes in Complete.
 */
using FrimaEngine;

public class UpgradeHelmetTutorialStep : ScreenTutorialStep
{
    KnightEquipmentScreen mUpgradeScreen;
    
    protected override void DoSetupButtonTrigger()
    {
        base.DoSetupButtonTrigger();
        
        MonoSingleton<ProgressionManager>.Instance.EquipmentProgression.OnKnightEquipmentUpgradeReady += OnKnightEquipmentUpgradeComplete;
    }
    
    void OnKnightEquipmentUpgradeComplete(EBlueprintEquipmentSlotType arg1, EKnightType arg2, KnightEquipmentProgressionData aProgressionData)
    {
        // Any slot and any knight type counts; only the reported level decides.
        if(aProgressionData.Level == 5)
        {
            ValidateCompletion();
        }
    }
    
    /// <summary>
    /// Clicking only removes the listener and hides the marker and dialog. Completion still waits
    /// for the level-5 upgrade event.
    /// </summary>
    protected override void OnTutorialButtonClick()
    {
        mTutorialButton.onClick.RemoveListener(mTutorialButtonListener);
        MonoSingleton<TutorialManager>.Instance.HideTutorialMarker();
        MonoSingleton<DialogManager>.Instance.HideDialog();
    }
    
    public override void Complete()
    {
        MonoSingleton<ProgressionManager>.Instance.EquipmentProgression.OnKnightEquipmentUpgradeReady -= OnKnightEquipmentUpgradeComplete;
        base.Complete();
    }
}

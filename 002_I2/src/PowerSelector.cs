/*
 * Fills the power slots from the inventory's equipped powers when the screen starts, and hooks the
 * device back button. Equipped entries past the last slot, and entries holding EPower.NONE, are
 * skipped, so those slots keep whatever icon they already had. Clicking a slot opens the
 * collection screen and passes the slot index. The back-button handler is removed both on a
 * successful back press and in OnDestroy, so it is gone whichever way the screen closes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using FrimaEngine;

public class PowerSelector : UIScreen
{

    public VirtualScrollList m_PowerScrollList;
    public List<PowerSelectorSlot> m_PowerSlotList = new List<PowerSelectorSlot>();

    // Use this for initialization
    void Start()
    {
        MonoSingleton<UnityScreenManagerGame>.Instance.HideTransition();

		ReadOnlyCollection<EPower> powersEquipped = MonoSingleton<InventoryManager>.Instance.GetEquippedPowers();
		for (int i = 0; i < powersEquipped.Count; i++)
		{
			if(i >= m_PowerSlotList.Count) continue;
			if(powersEquipped[i] == EPower.NONE) continue;
			m_PowerSlotList[i].SetPower(powersEquipped[i]);
		}

        MonoSingleton<InputManager>.Instance.OnBackButtonPressed += OnClickBack;
    }

    public void OnClickBack()
    {
        // A back press does nothing while the main power-selector tutorial step is active or a
        // video is playing, and the handler stays subscribed so a later press can still leave.
        if(!MonoSingleton<TutorialManager>.Instance.IsSingleTutorialActive(ETutorialStep.PowerSelectorMain) &&
            !MonoSingleton<VideoPlaybackManager>.Instance.IsPlaying)
        {

            MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= OnClickBack;
            MonoSingleton<UnityScreenManagerGame>.Instance.GoToPreviousScene(true);
        }
    }

    protected override void OnDestroy()
    {
        MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= OnClickBack;

        base.OnDestroy();
    }

    public void OnPowerClicked(int aPowerIndex)
    {
        // The index is wrapped in an object[] because the collection screen's InitInfos casts its
        // argument to object[]. An int first element gives that screen no mission data.
        object[] l_Argument = new object[1] { aPowerIndex };
        MonoSingleton<UnityScreenManagerGame>.Instance.ChangeScreen(EScreen.PowerSelectorCollection, l_Argument, true);
    }
}

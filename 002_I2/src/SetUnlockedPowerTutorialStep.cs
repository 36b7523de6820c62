/*
 * Tutorial step that, unless the power is NONE, sets the power shown as unlocked by the power
 * selector and completes right after beginning; dialog completion has no effect.
 */
using FrimaEngine;
using UnityEngine;
using UnityEngine.UI;

public class SetUnlockedPowerTutorialStep : AbstractTutorialStep
{
	public EPower PowerToDisplayOnlocked;

	public override void Begin(bool aReset = false)
	{
		base.Begin(aReset);
		
		if (PowerToDisplayOnlocked != EPower.NONE)
		{
		    PowerSelectorManager.PowerUnlocked = PowerUtil.GetPowerData(PowerToDisplayOnlocked);
		}
		
		Complete();
	}
	
	protected override void OnDialogCompleted()
	{
		// no effect on this step
	}
}

/*
 * Fills the HUD's power slots from the equipped powers on Start and can lock or unlock every slot
 * at once.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;

public class CombatPowerHUD : MonoBehaviour
{
	public List<CombatPowerUI> PowerUI;
	private ReadOnlyCollection<EPower> mPowerList;

	private bool mPowerButtonsLocked = false;
	/// <summary>
	/// Setting this changes only the flag, while SetPowerButtonsLocked also pushes the value to
	/// each slot.
	/// </summary>
	public bool m_PowerButtonsLocked
	{
		get
		{
			return mPowerButtonsLocked;
		}
		set
		{
			mPowerButtonsLocked = value;
		}
	}

	void Start()
	{
		mPowerList = InventoryManager.Instance.GetEquippedPowers();
		
		// Slot i takes equipped power i and empty entries stay unset, so PowerUI needs at least as
		// many entries as the equipped list.
		for (int i = 0, iMax = mPowerList.Count; i < iMax; ++i)
		{
			if(mPowerList[i] != EPower.NONE)
			{
				PowerUI[i].SetPower(PowerUtil.GetPowerData(mPowerList[i]));
			}
		}	
	}

	public void SetPowerButtonsLocked(bool aValue)
	{
		if(mPowerButtonsLocked == aValue)
			return;

		mPowerButtonsLocked = aValue;

		for (int i = 0, iMax = PowerUI.Count; i < iMax; ++i)
		{
			PowerUI[i].IsLocked = aValue;
		}
	}
}

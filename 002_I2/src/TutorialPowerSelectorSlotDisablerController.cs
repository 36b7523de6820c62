/*
 * Every frame, marks the PowerSelectorSlot on the same object available only when every
 * ButtonDisabler on it reports the button enabled. With no disablers the slot stays available.
 */
using FrimaEngine;

public class TutorialPowerSelectorSlotDisablerController : ButtonDisablerController
{
	protected PowerSelectorSlot m_Slot;

	// -----------------------------------------------------------
	protected override void Awake()
	{
		m_Slot = GetComponent<PowerSelectorSlot>();
		m_DisablerList = GetComponents<ButtonDisabler>();
	}

	// -----------------------------------------------------------
	protected override void Update()
	{
		// The slot and the disablers are fetched again in Update in case they were missing at
		// Awake.
		if (m_Slot == null)
		{
			m_Slot = GetComponent<PowerSelectorSlot>();
		}

		if (m_DisablerList == null || m_DisablerList.Length == 0)
		{
			m_DisablerList = GetComponents<ButtonDisabler>();
		}
		
		bool isEnabled = true;
		for (int i = 0; i < m_DisablerList.Length; ++i)
		{
			if (!m_DisablerList[i].IsButtonEnabled())
			{
				isEnabled = false;
				break;
			}
		}

		m_Slot.SetAvailable(isEnabled);
	}
}

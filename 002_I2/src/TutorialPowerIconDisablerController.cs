/*
 * Every frame, checks whether all ButtonDisabler components on the object allow the button and
 * reapplies the PowerIcon state from the result. Icons that are selected or currently selected
 * keep their state either way; any other icon becomes available or locked.
 */
using FrimaEngine;

public class TutorialPowerIconDisablerController : ButtonDisablerController
{
	protected PowerIcon m_PowerIcon;

	// -----------------------------------------------------------
	protected override void Awake()
	{
		m_PowerIcon = GetComponent<PowerIcon>();
		m_DisablerList = GetComponents<ButtonDisabler>();
	}

	// -----------------------------------------------------------
	protected override void Update()
	{
		if (m_DisablerList == null || m_DisablerList.Length == 0)
		{
			m_DisablerList = GetComponents<ButtonDisabler>();
		}

		// The icon and the disablers are fetched again here in case they were missing at Awake.
		if (m_PowerIcon == null)
		{
			m_PowerIcon = GetComponent<PowerIcon>();
		}
		
		// An empty disabler list leaves isEnabled true, so the icon counts as enabled.
		bool isEnabled = true;
		for (int i = 0; i < m_DisablerList.Length; ++i)
		{
			if (!m_DisablerList[i].IsButtonEnabled())
			{
				isEnabled = false;
				break;
			}
		}

		// Both branches reapply CURRENTLY_SELECTED and SELECTED unchanged. The enabled result only
		// decides between SetIsAvailable and SetIsLocked.
		if (isEnabled)
		{
			if (m_PowerIcon.m_CurrentState == PowerIcon.EPowerIconState.CURRENTLY_SELECTED)
			{
				m_PowerIcon.SetIsCurrentlySelected();
			}
			else if (m_PowerIcon.m_CurrentState == PowerIcon.EPowerIconState.SELECTED)
			{
				m_PowerIcon.SetIsSelected();
			}
			else
			{
				m_PowerIcon.SetIsAvailable();
			}
		}
		else
		{
			if (m_PowerIcon.m_CurrentState == PowerIcon.EPowerIconState.CURRENTLY_SELECTED)
			{
				m_PowerIcon.SetIsCurrentlySelected();
			}
			else if (m_PowerIcon.m_CurrentState == PowerIcon.EPowerIconState.SELECTED)
			{
				m_PowerIcon.SetIsSelected();
			}
			else
			{
				m_PowerIcon.SetIsLocked(true);
			}
		}
	}
}

/*
 * Every frame, sets the CanvasGroup to half opacity when any ButtonDisabler on the same object
 * reports the button disabled, and to full opacity otherwise.
 */
using FrimaEngine;
using UnityEngine;

public class TutorialPowerDropDisablerController : ButtonDisablerController
{
	protected CanvasGroup m_CanvasGroup;

	// -----------------------------------------------------------
	protected override void Awake()
	{
		m_CanvasGroup = GetComponent<CanvasGroup>();
	}

	// -----------------------------------------------------------
	protected override void Update()
	{
		// The disabler list is fetched lazily. With no disablers the loop is empty and the group
		// stays at full opacity.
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

		if (isEnabled)
		{
			m_CanvasGroup.alpha = 1.0f;
		}
		else
		{
			m_CanvasGroup.alpha = 0.5f;
		}
	}
}

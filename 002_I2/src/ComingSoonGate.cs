/*
 * Opens the coming-soon screen and disables controls when an object on the FORTREX layer enters
 * this trigger.
 */
using UnityEngine;

public class ComingSoonGate : MonoBehaviour
{
	public bool m_ShowVideoButton = false;
	/// <summary>
	/// Cleared on entry and reset on exit, so the screen opens once per visit.
	/// </summary>
	private bool m_CanShowScreen = true;

	private void OnTriggerEnter(Collider aOther)
	{	
		if(aOther.gameObject.layer == LayerConstants.FORTREX)
		{
			if(m_CanShowScreen)
			{
				m_CanShowScreen = false;
				ShowScreen();
			}
		}
	}
	
	private void OnTriggerExit(Collider aOther)
	{
		if(aOther.gameObject.layer == LayerConstants.FORTREX)
		{
			m_CanShowScreen = true;
		}
	}
	
	private void ShowScreen()
	{
		WorldMapManager.Instance.m_Fortrex.DisableControls();
		UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.ComingSoon, new object[] {m_ShowVideoButton});
	}
}

/*
 * Base for cheat menu sections, shown and hidden by toggling their GameObject.
 */
using UnityEngine;

public class CheatSectionPanel : MonoBehaviour
{
	public KeyCode m_KeyboardShortcut;

	public virtual void Show()
	{
		gameObject.SetActive( true );
	}

	public virtual void Hide()
	{
		gameObject.SetActive( false );
	}
}

/*
 * Shows a popup whose title, description and options come from an object array; each button hides
 * it and detaches the back key, which acts as cancel.
 */
using FrimaEngine;
using TMPro;
using UnityEngine;

public class GenericPopupInfo : UIScreen
{
	public TextMeshProUGUI Title;

	public TextMeshProUGUI Description;

	public ButtonIgloo ResumeButton;

	public ButtonIgloo m_TextButton;

	public ButtonIgloo m_CloseButton;

	private System.Action mCallback;

	public override void InitInfos(object a_Infos)
	{
		MonoSingleton<InputManager>.Instance.OnBackButtonPressed += CancelButtonClick;
		// The layout is [0] title, [1] description, then optional [2] callback, [3] popup type and
		// [4] show extra buttons; fewer than two elements throws.
		object[] array = (object[])a_Infos;
		Title.text = (string)array[0];
		Description.text = (string)array[1];
		if (array.Length > 2)
		{
			mCallback = (System.Action)array[2];
		}
		if (array.Length > 3)
		{
			EPopupType ePopupType = (EPopupType)array[3];
			if (ePopupType == EPopupType.PopupTypeBlock)
			{
				// A blocking popup hides the resume button.
				ResumeButton.gameObject.SetActive(false);
			}
		}
		if (array.Length > 4 && (bool)array[4])
		{
			m_CloseButton.gameObject.SetActive(true);
			m_TextButton.gameObject.SetActive(true);
		}
	}

	public void CancelButtonClick()
	{
		MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= CancelButtonClick;
		// Cancel restores timeScale 1 and resumes combat only when the game was paused.
		if (MonoSingleton<CombatManager>.Instance.IsGamePaused())
		{
			Time.timeScale = 1f;
			MonoSingleton<CombatManager>.Instance.OnGameResumed();
		}
		MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
	}

	public void OKButtonClick()
	{
		MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= CancelButtonClick;
		if (mCallback != null)
		{
			// The callback, if any, runs before the popup hides.
			mCallback();
		}
		MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
	}

	public void CloseButtonClick()
	{
		MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= CancelButtonClick;
		MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
	}

	public void OnBackgroundClick()
	{
	}
}

/*
 * Main menu screen. Its buttons lead to level or screen changes through the screen manager, or to
 * the account manager's register, log-in and log-out calls. Awake subscribes to the back button,
 * hides the four account-state objects, adjusts the panels for the tutorial step, hides the
 * transition and passes ID-screen handling to the account manager. The back handler asks to
 * confirm quitting only when nothing else is in front, and confirming quits the application.
 */
using FrimaEngine;

using System.Collections.Generic;
using I2.Loc;
using UnityEngine.UI;
using TMPro;
using UnityEngine;

public class MainMenuUI : UIScreen
{
    public ButtonIgloo m_PlayButton;
    public GameObject NewsPanel;
    public GameObject VideoPanel;

    public FortrexHUD FortrexHud;

    public GameObject m_LogInRegister;

    public GameObject m_LoggedIn;
    public GameObject m_LoggedOut;
    public GameObject m_Offline;
    public List<TextMeshProUGUI> m_UserName;

    void Awake()
    {
		MonoSingleton<InputManager>.Instance.OnBackButtonPressed += OnBackClicked;
        m_LogInRegister.SetActive(false);
        m_LoggedIn.SetActive(false);
        m_LoggedOut.SetActive(false);
        m_Offline.SetActive(false);

        // IsInstantiated is checked first, so the tutorial manager is queried only if it already
        // exists.
        if (MonoSingleton<TutorialManager>.IsInstantiated && MonoSingleton<TutorialManager>.Instance.IsTutorialActive)
        {
            ETutorialStep currentSubStep = MonoSingleton<TutorialManager>.Instance.GetCurrentSubStep();

            // Relies on enum order: any step declared before ClickCollectionButton hides the news
            // and video panels.
            if (currentSubStep < ETutorialStep.ClickCollectionButton)
            {
                NewsPanel.SetActive(false);
                VideoPanel.SetActive(false);
            }

            if(currentSubStep == ETutorialStep.ClickCollectionButton)
            {
                // At exactly that step, the menu triggers the HUD button's action itself.
                FortrexHud.OnClickFortrexButton();
            }
        }

        MonoSingleton<UnityScreenManagerGame>.Instance.HideTransition();
        MonoSingleton<LegoIdManager>.Instance.ManageLegoIDScreen();
    }

    public void OnClickPlay()
    {
        // Disabled so a second tap cannot start another level change.
        m_PlayButton.interactable = false;
        MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.WorldMap, true, null, true);
        MonoSingleton<GameAudioManager>.Instance.Play2DMusic(EMusic.InWorldMap.ToString());
    }

    public void OnClickScanButton()
    {
        MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.ShieldScanner, true, null, true);
    }

    public void OnOptionClick()
    {
        MonoSingleton<UnityScreenManagerGame>.Instance.ChangeScreen(EScreen.OptionsScreen, null, true);
    }

    public void OnIPHubNewsClick()
    {
        MonoSingleton<AudioManager>.Instance.PlaySound(ESFX.ButtonClick.ToString());
        // The hub screen reads the first element of this object[] as its starting tab.
        MonoSingleton<UnityScreenManagerGame>.Instance.ChangeScreen(EScreen.IPHub, new object[] {EHub.News}, true);
    }


    public void OnIPHubVideoClick()
    {
        MonoSingleton<AudioManager>.Instance.PlaySound(ESFX.ButtonClick.ToString());
        MonoSingleton<UnityScreenManagerGame>.Instance.ChangeScreen(EScreen.IPHub, new object[] {EHub.Video}, true);
    }

    public void OnKnightEquipmentClick()
    {
        MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.KnightUpgradeRoom, true, null, true);
    }

    public void OnLegoIDRegister()
    {
        MonoSingleton<LegoIdManager>.Instance.Register();
    }

    public void OnLegoIDLogIn()
    {
        MonoSingleton<LegoIdManager>.Instance.LogIn();
    }

    public void OnLegoIDLogOut()
    {
        MonoSingleton<LegoIdManager>.Instance.LogOut();
    }

    protected override void OnDestroy()
    {
		MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= OnBackClicked;

        // Guarded by IsInstantiated, so the widget is hidden only if the screen manager still
        // exists.
        if (MonoSingleton<UnityScreenManagerGame>.IsInstantiated)
        {
            MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.LegoId);
        }

        base.OnDestroy();
    }

    public void OnBackClicked()
    {
        // Any one of these blocks the quit prompt: an open popup, a loading screen in the stack,
        // an active dialog, or a playing video.
        if (!MonoSingleton<PopupManagerGame>.Instance.IsPopupActive() &&
            !ScreenManager.Instance.ContainsScreen(EScreenMap.GetValue(EScreen.Loading).m_Screen) &&
            !ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.Dialog].m_Screen).gameObject.activeSelf &&
            !MonoSingleton<VideoPlaybackManager>.Instance.IsPlaying)
        {
            MonoSingleton<PopupManagerGame>.Instance.ShowConfirmationPopupBlocker(LocalizationManager.GetTermTranslation("QuitGame/Title"), LocalizationManager.GetTermTranslation("QuitGame/Desc"), OnPopupClosed);
        }
    }

    private void OnPopupClosed()
    {
		// Removed before Application.Quit. OnDestroy removes it again, which is harmless because
		// removing a handler that is not subscribed does nothing.
		MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= OnBackClicked;
        Application.Quit();
    }
}

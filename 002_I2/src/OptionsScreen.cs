/*
 * Options menu that loads the music and effects sliders, and their fill meters, from saved
 * options. It keeps the LegoId log-in and log-out buttons in step with LegoIdManager events, and
 * routes to the languages, credits and policy pages. Volume changes go to OptionsManager as the
 * sliders move, while settings are saved when leaving by Back or to credits. A popup flag is
 * raised by log-in and sign-up and cleared when the native window closes, and it blocks Back
 * meanwhile. Every subscription made in Start is removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using FrimaEngine;

public class OptionsScreen : UIScreen
{
    #region public members

    public SliderIgloo MusicSlider;
    public SliderIgloo SFXSlider;
    public ImageIgloo MusicMeter;
    public ImageIgloo SFXMeter;

    public ButtonIgloo logInButton;
    public ButtonIgloo logOutButton;

    public GameObject m_LanguagePanel;
    public GameObject m_LegoIDPanel;
    #endregion

    #region private memebers
    /// <summary>
    /// True from a LegoId log-in or sign-up request until OnNativeLegoWindowClosed runs; Back is
    /// ignored meanwhile.
    /// </summary>
    private bool m_LegoIDPopUpActive;
    #endregion

    #region Unity methods

    private void Start()
    {
        m_LegoIDPanel.SetActive(false);
        MusicSlider.value = OptionsManager.Instance.Options.MusicVolume;
        // The meters take the slider values directly, here and in the change handlers.
        MusicMeter.fillAmount = MusicSlider.value;
        SFXSlider.value = OptionsManager.Instance.Options.FXVolume;
        SFXMeter.fillAmount = SFXSlider.value;

        UpdateLegoIDButtonStatus();
        LegoIdManager.Instance.OnLoggedIn += OnLegoIdLogChanged;
        LegoIdManager.Instance.OnLoggedOut += OnLegoIdLogChanged;
        // This handler stays until the screen is destroyed, so it clears the popup flag on every
        // native window close.
        LegoIdManager.Instance.OnNativeWindowClosed += OnNativeLegoWindowClosed;
        LegoIdManager.Instance.ManageLegoIDScreen();

        InputManager.Instance.OnBackButtonPressed += OnBackButtonClick;

        QualityDropDown lQualityDropDown = gameObject.GetComponent<QualityDropDown>();

        // The quality dropdown is optional on this object.
        if (lQualityDropDown != null)
            lQualityDropDown.InitializeDropDown();
    }

    private void OnNativeLegoWindowClosed()
    {
        m_LegoIDPopUpActive = false;
    }

    private void UpdateLegoIDButtonStatus()
    {
        if (LegoIdManager.Instance.IsInitialized)
        {
            // Once LegoIdManager is initialized, exactly one of the two buttons is shown. Before
            // that, log-in is visible but cannot be pressed, and log-out is hidden.
            logInButton.gameObject.SetActive(!LegoIdManager.Instance.IsLoggedIn);
            logInButton.interactable = true;
            logOutButton.gameObject.SetActive(LegoIdManager.Instance.IsLoggedIn);
            logOutButton.interactable = true;
        }
        else
        {
            logInButton.gameObject.SetActive(true);
            logInButton.interactable = false;
            logOutButton.gameObject.SetActive(false);
        }
    }

    protected override void OnDestroy()
    {
        LegoIdManager.Instance.OnLoggedIn -= OnLegoIdLogChanged;
        LegoIdManager.Instance.OnLoggedOut -= OnLegoIdLogChanged;
        LegoIdManager.Instance.OnNativeWindowClosed -= OnNativeLegoWindowClosed;

        // Touches the screen manager only if it still exists during teardown.
        if (UnityScreenManagerGame.IsInstantiated)
        {
            UnityScreenManagerGame.Instance.HideWidgetScreen(EScreen.LegoId);
        }

        InputManager.Instance.OnBackButtonPressed -= OnBackButtonClick;

        base.OnDestroy();
    }

    #endregion

    #region UI button events
    public void OnLanguagesClick()
    {
        // Settings are not saved here, because the languages screen saves them when it closes.
        UnityScreenManagerGame.Instance.ChangeScreen(EScreen.LanguagesScreen, null, true);
    }

    public void OnCreditBtnClick()
    {
        // Saved before leaving, as on Back.
        OptionsManager.Instance.SaveSettings();
        UnityScreenManagerGame.Instance.ChangeScreen(EScreen.CreditScreen, null, true);
    }

    public void OnPrivacyPolicyBtnClick()
    {
        LegoIdManager.Instance.PresentPrivacyPolicy();
    }

    public void OnCookiePolicyBtnClick()
    {
        LegoIdManager.Instance.PresentCookiePolicy();
    }

    public void OnTermOfUseBtnClick()
    {
        LegoIdManager.Instance.PresentTermsOfUseInLEGOApps();
    }

    public void OnBackButtonClick()
    {
        if (m_LegoIDPopUpActive) return;

        OptionsManager.Instance.SaveSettings();
        UnityScreenManagerGame.Instance.ChangeScreen(EScreen.MainMenu, null, true);
    }

    public void OnSoundValueChanged()
    {
        OptionsManager.Instance.UpdateMusicVolume(MusicSlider.value);
        MusicMeter.fillAmount = MusicSlider.value;
    }

    public void OnSFXValueChanged()
    {
        OptionsManager.Instance.UpdateSFXValume(SFXSlider.value);
        SFXMeter.fillAmount = SFXSlider.value;
    }

    public void OnLegoIdLogInClick()
    {
        m_LegoIDPopUpActive = true;
        LegoIdManager.Instance.LogIn();
    }

    public void OnLegoIdLogOutClick()
    {
        // Log-out does not raise the popup flag, so Back stays usable.
        LegoIdManager.Instance.LogOut();
    }

    public void OnLegoIdSignUpClick()
    {
        m_LegoIDPopUpActive = true;
        LegoIdManager.Instance.Register();
    }

    private void OnLegoIdLogChanged()
    {
        UpdateLegoIDButtonStatus();
        // After a log-in or log-out, button visibility is refreshed before LegoIdManager updates
        // its own screen.
        LegoIdManager.Instance.ManageLegoIDScreen();
    }
    #endregion
}

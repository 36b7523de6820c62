/*
 * Lets the player pick a language from child LanguageButtons. The button matching
 * LocalizationManager's current code is marked, and the zh, ja and ko buttons are hidden. Back
 * compares the current code with the one captured at Start. If it changed and asset bundles are
 * active, the bundle server is contacted first, and the choice is reverted with a popup when
 * offline. Each path then validates the localized video cache before returning to the options
 * screen and saving settings.
 */
#define ENABLE_CRITTERCISM

using UnityEngine;
using System.Collections;
using I2.Loc;
using FrimaEngine;

public class LanguagesScreen : UIScreen
{
    #region Members
    private LanguageButton[] mLanguageButtonArray;
    private string mInitialLanguageCode = string.Empty;
    private bool m_BackButtonClicked;   // Avoid Back Button doublon from input (OnReleaseKey -> OnBackButtonClick)
    #endregion

    #region  Unity methods
    private void Start()
    {
        m_BackButtonClicked = false;

        // Captured once so that Back and CloseScreen can tell whether the language actually
        // changed.
        mInitialLanguageCode = LocalizationManager.CurrentLanguageCode;

        mLanguageButtonArray = GetComponentsInChildren<LanguageButton>();
        refreshSelectedLanguage();

        InputManager.Instance.OnBackButtonPressed += OnBackButtonClick;

        for (int i = 0; i < mLanguageButtonArray.Length; ++i)
        {
            if (mLanguageButtonArray[i].languageCode == "zh" ||
				mLanguageButtonArray[i].languageCode == "ja" ||
				mLanguageButtonArray[i].languageCode == "ko")
            {
                mLanguageButtonArray[i].gameObject.SetActive(false);
            }
        }
    }
    #endregion

    #region UI button events
    public void OnBackButtonClick()
    {
        // Unsubscribes before the guard, so a second press through either input route does
        // nothing.
        InputManager.Instance.OnBackButtonPressed -= OnBackButtonClick;

        // The flag is never reset, so this screen handles Back only once.
        if (m_BackButtonClicked) return;
        m_BackButtonClicked = true;

        // Check if language bundle needs to be reloaded. If so, reload bundle before closing screen
        if (mInitialLanguageCode != LocalizationManager.CurrentLanguageCode
            && AssetBundleManager.Instance.AssetBundleActive)
        {
            StartCoroutine(LoadAssetBundle());
        }
        else
        {
            StartCoroutine(ValidateLocalizedVideoCache());
        }
    }
    #endregion

    #region Coroutines
    private IEnumerator LoadAssetBundle()
    {
        // connect to server
        yield return StartCoroutine(AssetBundleManager.Instance.ConnectToAssetBundleServer());

        // When offline, the selection is rolled back, so CloseScreen then sees the initial code
        // and does not call OnLanguageChanged.
        if (AssetBundleManager.Instance.m_IsConnectedToAssetBundleServer)
        {
            yield return StartCoroutine(AssetBundleManager.Instance.CheckAssetBundleUpdate(true));
        }
        else
        {

            //Cancel the language selection
            OptionsManager.Instance.SetLanguageCode(mInitialLanguageCode);
            refreshSelectedLanguage();
            //Show no internet pop-up
            string popupTitle = LocalizationManager.GetTermTranslation("Error/AssetBundleUpdate/Title", false);
            // The description template receives 5 as its only format argument.
            string popupDesc = string.Format(LocalizationManager.GetTermTranslation("Error/AssetBundleUpdate/Desc", false), 5);
            PopupManagerGame.Instance.ShowInfoPopup(popupTitle, popupDesc);
            Debug.LogError("OFFLINE_CANT_LOAD_LANGUAGE_BUNDLE");
        }
        // Reached on both the connected and the offline paths.
        yield return StartCoroutine(ValidateLocalizedVideoCache());
    }

    private IEnumerator ValidateLocalizedVideoCache()
    {
        yield return StartCoroutine(VideoCachingManager.Instance.ValidateVideoCache());
        // Runs only after the cache check has completed.
        CloseScreen();
    }

    private void CloseScreen()
    {
        UnityScreenManagerGame.Instance.ChangeScreen(EScreen.OptionsScreen, null, true);
        // Settings are saved after the screen change is requested. The language change is
        // announced only when the code differs from the one seen at Start.
        OptionsManager.Instance.SaveSettings();

        if (mInitialLanguageCode != LocalizationManager.CurrentLanguageCode)
        {
            OptionsManager.Instance.OnLanguageChanged();
        }
    }

    #endregion

    protected override void OnDestroy()
    {
        InputManager.Instance.OnBackButtonPressed -= OnBackButtonClick;

        base.OnDestroy();
    }

    #region get ns set
    public void OnLanguageClick(string langageCode)
    {
		CrittercismManager.Instance.LoggingBreadcrumbs(CrittercismManager.Instance.m_SwitchLocalizationTransaction + langageCode);

        OptionsManager.Instance.SetLanguageCode(langageCode);
        refreshSelectedLanguage();
    }

    private void refreshSelectedLanguage()
    {
        string currentLanguageCode = LocalizationManager.CurrentLanguageCode;
        for (int i = 0; i < mLanguageButtonArray.Length; ++i)
        {
            // Also gives each button a reference to this screen.
            mLanguageButtonArray[i].LanguageScreen = this;
            // Exactly the buttons whose code equals the current code end up selected; if nothing
            // matches, none is.
            mLanguageButtonArray[i].Selected = mLanguageButtonArray[i].languageCode == currentLanguageCode;
        }
    }
    #endregion
}

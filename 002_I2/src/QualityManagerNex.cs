/*
 * Singleton that links the game's quality choice to FrimaEngine.QualityManager and Unity's
 * QualitySettings. It saves the level in PlayerPrefs and shrinks the screen resolution for levels
 * below Low. Init records the starting screen size and subscribes to engine quality change events,
 * each of which runs OnQualityChange to set the resolution and save the level. SetupInitialQuality
 * restores the saved level or falls back to Fastest. Calibration can show a confirmation popup
 * first, then a preloader with a time-based progress bar. When the engine's test ends, it saves a
 * done flag, hides the preloader, removes the FPS overlay clone and raises OnCalibrationCompleted.
 */
using I2.Loc;
using FrimaEngine;
using UnityEngine;
using System.Collections;

public class QualityManagerNex : MonoSingleton<QualityManagerNex>
{
    private const string FAST_QUALITY_LOC_ID = "Option/GraphicQuality/Lowest";
    private const string LOW_QUALITY_LOC_ID = "Option/GraphicQuality/Low";
    private const string MEDIUM_QUALITY_LOC_ID = "Option/GraphicQuality/Medium";
    private const string HIGH_QUALITY_LOC_ID = "Option/GraphicQuality/High";
    private const string POPUP_TITLE_LOC_ID = "Option/GraphicQuality";
    private const string CALIBRATION_START_LOC_ID = "DeviceCalibration/Merlok/Starting";
    private const string CALIBRATION_PROGRESS_LOC_ID = "DeviceCalibration/Merlok/InProgress";
    private const string CALIBRATION_COMPLETED_LOC_ID = "DeviceCalibration/Merlok/Completed";

    /// <summary>
    /// Screen size read in Init, before any scaling. Every resolution change is computed from it,
    /// so repeated scaling does not compound.
    /// </summary>
    private Vector2 m_InitialScreenResolution = new Vector2();
    /// <summary>
    /// Fraction of the initial resolution used below Low quality. It starts at 0.6, the step
    /// methods keep it between 0.25 and 1.0, and it is not saved.
    /// </summary>
    private float m_HardwareScalingFactor = 0.6f;
    /// <summary>
    /// PlayerPrefs key holding the engine's current quality index.
    /// </summary>
    private string QUALITY_KEY = "NexQualitySetting";
    /// <summary>
    /// PlayerPrefs key set to 1 when a calibration ends. ClearInitialAutodetectQualitySettingCheck
    /// deletes it.
    /// </summary>
    private string FIRST_QUALITY_TEST_KEY = "NexFirstQualityTestDone";

    /// <summary>
    /// Also cleared when a calibration starts and set when its test ends, which stops the progress
    /// loop.
    /// </summary>
    private bool m_IsFirstCalibrationDone = false;
    public bool IsFirstCalibrationDone { get { return m_IsFirstCalibrationDone; } }

    /// <summary>
    /// Raised at the end of OnQualityTestEnd. QualityDropDown adds a handler that removes itself
    /// when called.
    /// </summary>
    public System.Action OnCalibrationCompleted = null;

    protected override void Init()
    {
        m_InitialScreenResolution.x = Screen.width;
        m_InitialScreenResolution.y = Screen.height;

        FrimaEngine.QualityManager.OnQualityChange += OnQualityChange;
    }

    public void SetupInitialQuality()
    {
        if (PlayerPrefs.HasKey(QUALITY_KEY))
        {
            // The stored int is cast straight to the enum, so it must be a valid EQualitySettings
            // value. The default 0 never applies here, because the key exists.
            EQualitySettings aCachedQualitySetting = (EQualitySettings)PlayerPrefs.GetInt(QUALITY_KEY, 0);

            SetQuality(aCachedQualitySetting);
        }
        else
        {
            SetQuality(EQualitySettings.Fastest);
        }


        if (PlayerPrefs.HasKey(FIRST_QUALITY_TEST_KEY))
        {
            // Any nonzero stored value counts as done.
            m_IsFirstCalibrationDone = PlayerPrefs.GetInt(FIRST_QUALITY_TEST_KEY, 0) == 0 ? false : true;
        }
        else
        {
            m_IsFirstCalibrationDone = false;
        }
    }

    private void OnDestroy()
    {
        FrimaEngine.QualityManager.OnQualityChange -= OnQualityChange;
    }

    /// <summary>
    /// Any value outside the four named levels falls back to the High text.
    /// </summary>
    public string GetQualityLocalizedSettingName(EQualitySettings aNewQualitySetting)
    {
        var TextLocId = string.Empty;
        switch (aNewQualitySetting)
        {
            case EQualitySettings.Fastest:
                TextLocId = FAST_QUALITY_LOC_ID;
                break;
            case EQualitySettings.Low:
                TextLocId = LOW_QUALITY_LOC_ID;
                break;
            case EQualitySettings.Mid:
                TextLocId = MEDIUM_QUALITY_LOC_ID;
                break;
            case EQualitySettings.High:
            default:
                TextLocId = HIGH_QUALITY_LOC_ID;
                break;
        }

        return LocalizationManager.GetTermTranslation(TextLocId, false);
    }

    public void ClearInitialAutodetectQualitySettingCheck()
    {
        PlayerPrefs.DeleteKey(FIRST_QUALITY_TEST_KEY);
    }

    /// <summary>
    /// Forces the engine level when its instance exists and sets Unity's level with the same
    /// integer, so engine levels and Unity quality levels must share numbering. The true argument
    /// applies expensive changes, such as anti-aliasing, immediately.
    /// </summary>
    public void SetQuality(EQualitySettings aNewQualitySetting)
    {
        if(FrimaEngine.QualityManager.Instance != null)
        {
            FrimaEngine.QualityManager.Instance.ForceQuality((int)aNewQualitySetting);
        }

        UnityEngine.QualitySettings.SetQualityLevel((int)aNewQualitySetting,true);

        Debug.Log("New Unity Quality level: " + UnityEngine.QualitySettings.GetQualityLevel());
    }

    /// <summary>
    /// Reads the engine's level, not Unity's. Unlike SetQuality, this needs the engine instance to
    /// exist.
    /// </summary>
    public EQualitySettings GetQuality()
    {
        return (EQualitySettings)FrimaEngine.QualityManager.Instance.CurrentQuality;
    }

    public float GetHardwareScalingFactor()
    {
        return m_HardwareScalingFactor;
    }

    /// <summary>
    /// Steps up by 0.05, capped at 1.0, then reapplies the resolution for the current level and
    /// saves it again. For example, 0.95 becomes 1.0, and a further call stays at 1.0.
    /// </summary>
    public void IncrementHardwareScalingFactor()
    {
        m_HardwareScalingFactor += 0.05f;
        m_HardwareScalingFactor = Mathf.Min(1.0f, m_HardwareScalingFactor);
        OnQualityChange(FrimaEngine.QualityManager.Instance.CurrentQuality, null);

        Debug.Log("HardwareScalingFactor: " + m_HardwareScalingFactor);
    }

    /// <summary>
    /// Steps down by 0.05 to a floor of 0.25. From the starting 0.6, seven calls reach the floor.
    /// </summary>
    public void DecrementHardwareScalingFactor()
    {
        m_HardwareScalingFactor -= 0.05f;
        m_HardwareScalingFactor = Mathf.Max(0.25f, m_HardwareScalingFactor);
        OnQualityChange(FrimaEngine.QualityManager.Instance.CurrentQuality, null);

        Debug.Log("HardwareScalingFactor: " + m_HardwareScalingFactor);
    }

    /// <summary>
    /// Levels whose value is below Low get the scaled size: a 1920x1080 start with factor 0.6 gives
    /// 1152x648. Low and above restore the full initial size. Both cases are fullscreen, and the
    /// int casts drop fractions. aQualitySettings is never read, which is why the step methods can
    /// pass null.
    /// </summary>
    private void OnQualityChange(int aQuality, FrimaEngine.QualitySettings aQualitySettings)
    {
        if(aQuality < (int)EQualitySettings.Low)
        {
            Screen.SetResolution((int)(m_InitialScreenResolution.x * m_HardwareScalingFactor), (int)(m_InitialScreenResolution.y * m_HardwareScalingFactor), true);
        }
        else
        {
            Screen.SetResolution((int)m_InitialScreenResolution.x, (int)m_InitialScreenResolution.y, true);
        }

        // Saves what the engine reports as current at this point, not aQuality.
        PlayerPrefs.SetInt(QUALITY_KEY, FrimaEngine.QualityManager.Instance.CurrentQuality);

        Debug.Log("New screen resolution: " + Screen.width + ", " + Screen.height);
    }

    /// <summary>
    /// With true, calibration starts only after the player confirms the info popup, and the
    /// preloader then omits its background blocker. With false, calibration starts at once with the
    /// blocker.
    /// </summary>
    public void StartQualityQualibration(bool aShowInitialPopup = false)
    {
        if (aShowInitialPopup)
        {
            string title = LocalizationManager.GetTermTranslation(POPUP_TITLE_LOC_ID, false);
            MonoSingleton<PopupManagerGame>.Instance.ShowInfoPopup(title, LocalizationManager.GetTermTranslation(CALIBRATION_START_LOC_ID, false), OnCalibrationPopupConfirmation);
        }
        else
        {
            StartCoroutine(InternalStartQualityCalibration());
        }
    }

    private void OnCalibrationPopupConfirmation()
    {
        StartCoroutine(InternalStartQualityCalibration(false));
    }

    /// <summary>
    /// Waits until the preloader screen is shown, starts the engine calibration and listens for its
    /// test end. The done flag is cleared so the progress coroutine runs until that end or its time
    /// limit.
    /// </summary>
    private IEnumerator InternalStartQualityCalibration(bool aShowBackgroundBlocker = true)
    {
        var showPreloaderCoroutine = ScreenManager.Instance.ShowAndGetScreen(EScreenMap.Value[EScreen.Preloader].m_Screen);
        yield return showPreloaderCoroutine;

        var preloaderScreen = showPreloaderCoroutine.Value as PreloaderScreen;
        preloaderScreen.StartPreLoader(LocalizationManager.GetTermTranslation(CALIBRATION_PROGRESS_LOC_ID, false), false, aShowBackgroundBlocker);

        FrimaEngine.QualityManager.Instance.StartQualityCalibration(true);
        FrimaEngine.QualityManager.OnQualityTestEnd += OnQualityTestEnd;
        m_IsFirstCalibrationDone = false;

        StartCoroutine(FakeCalibrationProgression(preloaderScreen));
    }

    /// <summary>
    /// Fills the preloader bar from elapsed unscaled time rather than actual calibration progress.
    /// The span is four times the engine's FPS measurement time; with 5 s, the bar reaches 0.5
    /// after 10 s. It stops at test end or when time runs out, without setting the bar to 1.
    /// </summary>
    private IEnumerator FakeCalibrationProgression(PreloaderScreen aPreloader)
    {
        var maximumExpectedCalibrationTime = FrimaEngine.QualityManager.Instance.m_TimeForFpsCalculator * 4;
        var startTime = Time.unscaledTime;
        var dt = 0f;
        var progressionPercent = 0f;
        while (!m_IsFirstCalibrationDone && dt < maximumExpectedCalibrationTime)
        {
            progressionPercent = dt / maximumExpectedCalibrationTime;
            aPreloader.UpdateProgressionData(progressionPercent, null);
            yield return new WaitForEndOfFrame();
            dt = Time.unscaledTime - startTime;
        }
    }

    /// <summary>
    /// forceShowCalibrationResults is false here, so the result popup appears only when the
    /// application's debug check returns true.
    /// </summary>
    private void OnQualityTestEnd(int aQuality, FrimaEngine.QualitySettings aQualitySettings)
    {
        bool forceShowCalibrationResults = false;
        m_IsFirstCalibrationDone = true;

        PlayerPrefs.SetInt(FIRST_QUALITY_TEST_KEY, 1);
        
        ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.Preloader].m_Screen);
        FrimaEngine.QualityManager.OnQualityTestEnd -= OnQualityTestEnd;

        if (forceShowCalibrationResults || MonoSingleton<ApplicationManager>.Instance.AppDebugExist())
        {
            string title = LocalizationManager.GetTermTranslation(POPUP_TITLE_LOC_ID, false);
            // The {0} placeholder receives the localized name of the level the engine chose.
            string resultText = LocalizationManager.GetTermTranslation(CALIBRATION_COMPLETED_LOC_ID, false) + " {0}";
            var textFormat = LocalizationManager.GetTermTranslation(CALIBRATION_COMPLETED_LOC_ID, false);
            resultText = string.Format(resultText, GetQualityLocalizedSettingName(GetQuality()));
            MonoSingleton<PopupManagerGame>.Instance.ShowInfoPopup(title, resultText);
        }

        // Finds the FPS saturator instance by Unity's default "(Clone)" naming and destroys it
        // immediately.
        var fpsOverlayClone = GameObject.Find(FrimaEngine.QualityManager.Instance.m_FPSSaturator.name + "(Clone)");
        if (fpsOverlayClone != null)
        {
            DestroyImmediate(fpsOverlayClone);
        }
        StartCoroutine(ApplicationManager.ForceMemoryCleanup());

        if(OnCalibrationCompleted != null)
        {
            OnCalibrationCompleted();
        }
    }
}

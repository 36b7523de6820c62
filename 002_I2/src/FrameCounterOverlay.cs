/*
 * Shows a frame rate overlay as colored TextMeshPro text. Start picks up the FrameRateProfiler
 * singleton if it already exists. Update then calls RefreshDisplay once per real-time second,
 * which reads the profiler's current and sampled frame rates. Each number is wrapped in a color
 * tag chosen against two thresholds. A second line for the previous scene is built only when
 * ShowLastLevelSampledData is called from outside. That line is kept in a field, so every later
 * refresh repeats it until it is replaced.
 */
using UnityEngine;
using TMPro;
using FrimaEngine;

public class FrameCounterOverlay : UIScreen
{
    /// <summary>
    /// The three parts fill three rows: the colored current FPS, the current scene's figures and
    /// the stored last-scene line.
    /// </summary>
    private const string ALL_DATA_DISPLAY_FORMAT = "FPS:{0}\n{1}\n{2}";
    private const string FRAME_RATE_DATA_FORMAT = "{0} FPS: Avr:{1} Min:{2} Max:{3}";
    private const string TAG_FORMAT = "<color={0}>{1}</color>";
    private const string MEMORY_DATA_FORMAT = "Curr Mem: {0} Min Mem: {1} Max Mem: {2}";
    private const string GREEN_COLOR = "green";
    private const string YELLOW_COLOR = "yellow";
    private const string RED_COLOR = "red";
    private const string SPLASH_SCREEN_NAME = "SplashScreen";

    private const int MBYTES = 1048576;

    public TextMeshProUGUI m_FpsText;
    /// <summary>
    /// Counts unscaled seconds since the last refresh.
    /// </summary>
    private float m_Dt = 0.0f;
    private FrameRateProfiler m_Profiler = null;

    /// <summary>
    /// Memory thresholds passed to GetMemoryColorTag, with the larger value as the warning spot and
    /// the smaller as the critical spot.
    /// </summary>
    private int m_MemoryLimitMax = 300;
    private int m_MemoryLimitMin = 100;

    /// <summary>
    /// With these limits, FPS of 20 or more shows green, 15 to 19 yellow and below 15 red.
    /// </summary>
    private int m_FrameRateGoodLimit = 20;
    private int m_FrameRateAverageLimit = 15;

    /// <summary>
    /// Stays empty until ShowLastLevelSampledData runs, so the third row of the overlay is blank
    /// before then.
    /// </summary>
    private string m_LastSceneFrameRateDataString = string.Empty;

    void Start()
    {
        // Start does not create the profiler; m_Profiler is set only when the singleton already
        // exists at that point.
        if (MonoSingleton<FrameRateProfiler>.IsInstantiated)
        {
            m_Profiler = MonoSingleton<FrameRateProfiler>.Instance;
        }
    }
    void Update()
    {
      
        // Unscaled time keeps the refresh at a real one-second pace even when Time.timeScale is
        // slowed or zero.
        m_Dt += Time.unscaledDeltaTime;
        if (m_Dt >= 1)
        {
            RefreshDisplay();
            // Resetting to zero rather than subtracting one drops the overshoot: a refresh at 1.03
            // s discards the extra 0.03 s.
            m_Dt = 0;
        }
    }

    private void RefreshDisplay()
    {
        FrameRateSampledData sampledData = m_Profiler.SampledData;

        string fpsEntry = CreateFPSColoredEntry(m_Profiler.CurrentFrameRate);

        string fpsStringDisplay = CreateFpsStringDisplay(GetCurrentSceneName(), sampledData);

		string memStringDisplay = string.Empty;
        m_FpsText.text = string.Format(ALL_DATA_DISPLAY_FORMAT, fpsEntry, fpsStringDisplay, m_LastSceneFrameRateDataString, memStringDisplay);
    }

    private string GetCurrentSceneName()
    {
        EScene currentSceneName = MonoSingleton<UnityScreenManagerGame>.Instance.CurrentLevel;
        // Underscores are stripped from the enum name for display, and NONE is shown as the splash
        // screen name.
        return currentSceneName != EScene.NONE ? currentSceneName.ToString().Replace("_", string.Empty) : SPLASH_SCREEN_NAME;
    }

    private string CreateMemoryColoredEntry(int aMemoryValue)
    {
        return GetMemoryColorTag(m_MemoryLimitMax, m_MemoryLimitMin, aMemoryValue);
    }

    /// <summary>
    /// A color is display to visualise the memory value against the spot given in parameters.
    /// </summary>
    private string GetMemoryColorTag(int aWarningMemorySpot, int aCriticalMemorySpot, int aValue)
    {
        string color = GREEN_COLOR;
        // The warning spot is tested first. With 300 and 100, a value of 350 gives yellow, 150
        // gives red and 50 gives green.
        if (aValue >= aWarningMemorySpot)
        {
            color = YELLOW_COLOR;
        }
        else if (aValue >= aCriticalMemorySpot)
        {
            color = RED_COLOR;
        }

        return string.Format(TAG_FORMAT, color, aValue.ToString());
    }

    private string CreateFPSColoredEntry(int aFPSValue)
    {
        return GetFrameRateColorTag(m_FrameRateGoodLimit, m_FrameRateAverageLimit, aFPSValue);
    }

    /// <summary>
    /// A color is display to visualise the FPS value against the spot given in parameters.
    /// </summary>
    private string GetFrameRateColorTag(int aWarningFPSSpot, int aCriticalFPSSpot, int aValue)
    {
        string color = GREEN_COLOR;
        // The critical spot is tested first, so a value below both limits is red. With 20 and 15,
        // 12 gives red, 17 yellow and 20 green.
        if (aValue < aCriticalFPSSpot)
        {
            color = RED_COLOR;
        }
        else if (aValue < aWarningFPSSpot)
        {
            color = YELLOW_COLOR;
        }

        return string.Format(TAG_FORMAT, color, aValue.ToString());
    }

    /// <summary>
    /// In addition to the current scene sampled data, a second part of frame rate profiling is displayed
    /// for the last played scene.
    /// </summary>
    public void ShowLastLevelSampledData(string aLastSceneName, FrameRateSampledData aSampledData)
    {
        // Follows the same naming rule as GetCurrentSceneName, so both rows show scene names the
        // same way.
        if (aLastSceneName == EScene.NONE.ToString())
        {
            aLastSceneName = SPLASH_SCREEN_NAME;
        }
        else
        {
            aLastSceneName = aLastSceneName.Replace("_", string.Empty);
        }
        
        m_LastSceneFrameRateDataString = CreateFpsStringDisplay(aLastSceneName, aSampledData);
    }

    /// <summary>
    /// Builds both the current-scene row and the last-scene row; average, min and max use the same
    /// FPS thresholds as the current value.
    /// </summary>
    public string CreateFpsStringDisplay(string aSceneName, FrameRateSampledData aSampledData)
    {
        return string.Format(
            FRAME_RATE_DATA_FORMAT,
            aSceneName,
            CreateFPSColoredEntry(aSampledData.AverageFrameRate),
            CreateFPSColoredEntry(aSampledData.MinFrameRate),
            CreateFPSColoredEntry(aSampledData.MaxFrameRate));
    }
}

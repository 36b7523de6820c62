/*
 * Drives a loading bar and tip text while content loads. StartPreLoader turns on per-frame
 * updates; callers then push progress and tips through UpdateProgressionData, and Update copies
 * them to the bar and label.
 */
using FrimaEngine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PreloaderScreen : UIScreen
{
    /// <summary>
    /// Share of the bar given to bundle download when bundles preload; the rest follows reported
    /// progress.
    /// </summary>
    private const float BUNDLE_PROGRESS_RATIO = 0.75f;
    public ImageIgloo m_Background;
    public GameObject m_LoadingBarVisual;
    public ImageIgloo m_LoadingBar;
    public TextMeshProUGUI m_LoadingBarText;
    public TextMeshProUGUI m_LoadingTips;

    private string m_CurrentLoadingTip = "Calibrating Merlok, please wait...";
    private float m_ProgressionPercent;
    private bool m_DoUpdate;
    private bool m_PreloadAssetBundles;

    public override void InitInfos(object a_Infos)
    {
        // Resets the bar and stops updates until StartPreLoader runs again.
        m_DoUpdate = false;
        m_LoadingBar.fillAmount = 0.0f;
        m_ProgressionPercent = 0.0f;
    }

    public void StartPreLoader(string aLoadingText, bool aPreloadAssetBundles = false, bool aDisplayBackground = false)
    {
        m_Background.gameObject.SetActive(aDisplayBackground);
        m_PreloadAssetBundles = aPreloadAssetBundles;
        m_LoadingBarText.text = aLoadingText;
        m_DoUpdate = true;
    }

    private void Update()
    {
        if (!m_DoUpdate)
            return;

        if (m_PreloadAssetBundles)
        {
            // Download 0.8 and progress 0.4 give 0.8 × 0.75 + 0.4 × 0.25 = 0.7; until
            // ResourcesLoader exists the bar keeps its last value.
            if (ResourcesLoader.IsInstantiated)
                m_LoadingBar.fillAmount = ResourcesLoader.Instance.DownloadProgress * BUNDLE_PROGRESS_RATIO + m_ProgressionPercent * (1 - BUNDLE_PROGRESS_RATIO);
        }
        else
        {
            m_LoadingBar.fillAmount = m_ProgressionPercent;
        }
        if (m_LoadingTips != null)
        {
            m_LoadingTips.text = m_CurrentLoadingTip;
        }
    }
    

    public void UpdateProgressionData(float aProgressionPercent, string aLoadingTip = null)
    {
        m_ProgressionPercent = aProgressionPercent;

        // A null tip keeps the current one.
        if (aLoadingTip != null)
        {
            m_CurrentLoadingTip = aLoadingTip;
        }
    }

    public void HideLoadingBar()
    {
        if (m_LoadingBarVisual != null)
        {
            m_LoadingBarVisual.SetActive(false);
        }
    }

    public void ShowLoadingBar()
    {
        if (m_LoadingBarVisual != null)
        {
            m_LoadingBarVisual.SetActive(true);
        }
    }
}

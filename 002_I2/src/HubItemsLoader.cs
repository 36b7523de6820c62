using FrimaEngine;
using I2.Loc;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class to populate containers with HubItems
/// </summary>
public abstract class HubItemsLoader : MonoBehaviour
{
    /// <summary>
    /// Time to wait before hiding loading once items are loaded
    /// </summary>
    private const float WAITING_TIME_LOAD = 3.0f;

    /// <summary>
    /// GameObject that enable while items are loading
    /// </summary>
    public GameObject m_LoadingBox;

    /// <summary>
    /// GameObject shown when contents not available
    /// </summary>
    public GameObject m_MessageBox;

    /// <summary>
    /// If set to true, the container will use the value defined at the app config item in the Hub
    /// </summary>
    public bool m_UseMaxItemFromAppConfig;

    /// <summary>
    /// Load rdata objects
    /// </summary>
    /// <returns>coroutine object</returns>
    protected abstract IEnumerator LoadItems();

    /// <summary>
    /// Dispose rdata objects
    /// </summary>
    protected abstract void DisposeItems();

    /// <summary>
    /// Load contents from internet
    /// </summary>
    protected abstract void LoadContents();

    /// <summary>
    /// Maximum of visible items, should not be used unless it's really needed
    /// </summary>
    public int m_MaxItemsCount = int.MaxValue;

    /// <summary>
    /// At startup
    /// </summary>
    public void Awake()
    {
        SetupMaxVisibleItem();
        HideLoading();
        HideMessage();
        // The boxes are hidden before loading starts, and the item cap is set before any content
        // can be populated.
        StartCoroutine(Initialize());
    }

    private void SetupMaxVisibleItem()
    {
        if(m_UseMaxItemFromAppConfig)
        {
            ApplicationManager.Configuration qualitySetting = MonoSingleton<ApplicationManager>.Instance.ApplicationConfig;

            bool useLowSpecs = MonoSingleton<QualityManagerNex>.Instance.GetQuality() == EQualitySettings.Low;

            // Low quality uses the min-spec news count from the app config. Otherwise the normal
            // count is used.
            m_MaxItemsCount = useLowSpecs ? qualitySetting.m_DisplayedNewsItemMinSpec : qualitySetting.m_DisplayedNewsItem;
        }
    }

    /// <summary>
    /// Initialize container contents
    /// </summary>
    /// <returns>inherited coroutine</returns>
    private IEnumerator Initialize()
    {
        ShowLoading();

        // Templates must be loaded before LoadContents, because the item providers return their
        // targets.
        yield return StartCoroutine(LoadItems());
        // LoadContents only starts the request, and DisposeItems runs straight after without
        // waiting for its callback.
        LoadContents();
        DisposeItems();

        // The loading box is hidden after a fixed 3 seconds, whether or not the items have
        // arrived.
        yield return new WaitForSeconds(WAITING_TIME_LOAD);

        HideLoading();
    }

    public delegate Object ItemProvider(HubItemData aHubItemData);

    /// <summary>
    /// Populate container with HubItemData, instantiate objects from provided data
    /// </summary>
    /// <param name="aHubItemData">Hub items data, containing rich text to convert into items</param>
    /// <param name="aContainer">container where to store HubItems</param>
    /// <param name="aItemProvider">method to get objects to instantiate</param>
    protected void PopulateContainer(HubItemData[] aHubItemData, LayoutGroup aContainer, ItemProvider aItemProvider)
    {
        // The count is capped by m_MaxItemsCount. A cap of zero or less instantiates nothing.
        for(int i = 0; i < Mathf.Min(m_MaxItemsCount,aHubItemData.Length); i++)
        {
            HubItemData data = aHubItemData[i];
            GameObject go = Instantiate(aItemProvider(data)) as GameObject;
            // A Canvas is added whenever m_Text is non-null, even when it is empty.
            if (data.m_Text != null)
            {
                go.AddComponent<Canvas>();
            }
            if (aContainer != null)
                go.transform.SetParent(aContainer.transform, false);
            // GetComponentInChildren also searches the root object, so the HubItem may sit on the
            // instance itself.
            HubItem hubItem = go.GetComponentInChildren<HubItem>();
            hubItem.Data = data;
        }
    }

    /// <summary>
    /// Called when HubItmes are not available
    /// </summary>
    protected void ShowMessage()
    {
        // The connection popup is skipped if a popup is already open, so they do not stack. The
        // message box is shown either way.
        if (!MonoSingleton<PopupManagerGame>.Instance.IsPopupActive())
            MonoSingleton<PopupManagerGame>.Instance.ShowInfoPopup(
                LocalizationManager.GetTermTranslation("PopUp/LegoID/ConnectionError_Title", false),
                LocalizationManager.GetTermTranslation("Hub/VideoNoContent", false),
                null);

        if (m_MessageBox != null)
            m_MessageBox.SetActive(true);
    }

    /// <summary>
    /// Hide message
    /// </summary>
    protected void HideMessage()
    {
        if (m_MessageBox != null)
            m_MessageBox.SetActive(false);
    }

    /// <summary>
    /// Show loading
    /// </summary>
    protected void ShowLoading()
    {
        if (m_LoadingBox != null)
            m_LoadingBox.SetActive(true);
    }

    /// <summary>
    /// Hide loading
    /// </summary>
    protected void HideLoading()
    {
        if (m_LoadingBox != null)
            m_LoadingBox.SetActive(false);
    }
}

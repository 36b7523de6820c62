using FrimaEngine;
using I2.Loc;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Brief news screen of Hub
/// </summary>
public class HubNewsScreen : HubItemsLoader
{
    /// <summary>
    /// Container of news
    /// </summary>
    public VerticalLayoutGroup m_NewsContainer;

    /// <summary>
    /// Text object
    /// </summary>
    public RData m_TextItem;

    /// <summary>
    /// Image object
    /// </summary>
    public RData m_ImageItem;

    /// <summary>
    /// Text and Image object
    /// </summary>
    public RData m_ImageTextItem;

    /// <summary>
    /// Load Items
    /// </summary>
    /// <returns>inherited coroutine</returns>
    protected override IEnumerator LoadItems()
    {
        yield return m_TextItem.Load();
        yield return m_ImageItem.Load();
        yield return m_ImageTextItem.Load();
    }

    protected override void DisposeItems()
    {
        m_TextItem.Dispose();
        m_ImageItem.Dispose();
        m_ImageTextItem.Dispose();
        // Unloading unused assets also frees the three released templates.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Load the contents of html in image and text format
    /// </summary>
    protected override void LoadContents()
    {
        // No ShowLoading call is made here, because Initialize has already shown the loading box.
        HubData.Instance.GetNewsItems(false,
                (result, aHubItemData) =>
                {
                    if (result == EAsyncResult.SUCCESS)
                    {
                        // An empty success shows an info popup instead of leaving the container
                        // blank. The message box is not shown.
                        if (aHubItemData.Length <= 0)
                        {
                            MonoSingleton<PopupManagerGame>.Instance.ShowInfoPopup(LocalizationManager.GetTermTranslation("NEXOBladeBonus/ErrorPopup/Title", false), LocalizationManager.GetTermTranslation("MainMenu/BriefNewsDefault", false));
                        }
                        else
                        {
                            PopulateContainer(aHubItemData, m_NewsContainer, GetItem);
                        }
                    }
                    else
                        ShowMessage();
                });
    }

    /// <summary>
    /// Get item from configured object, and convert it to text or image object
    /// </summary>
    /// <param name="aHubItemData">Object carrying item information</param>
    /// <returns>Text or image object</returns>
    private Object GetItem(HubItemData aHubItemData)
    {
        Object result = null;
        // Text plus image uses the combined template, text alone uses the text template, and image
        // alone uses the image template.
        if (!string.IsNullOrEmpty(aHubItemData.m_Text))
        {
            if (!string.IsNullOrEmpty(aHubItemData.m_ImageUrl))
                result = m_ImageTextItem.target;
            else
                result = m_TextItem.target;
        }
        else if (!string.IsNullOrEmpty(aHubItemData.m_ImageUrl))
            result = m_ImageItem.target;
        // Null when neither text nor an image URL is set.
        return result;
    }
}

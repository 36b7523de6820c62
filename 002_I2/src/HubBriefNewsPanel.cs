using FrimaEngine;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Brief news panel of Hub
/// </summary>
public class HubBriefNewsPanel : HubItemsLoader
{
    /// <summary>
    /// Container of news
    /// </summary>
    public VerticalLayoutGroup m_Container;

    /// <summary>
    /// Text object
    /// </summary>
    public RData m_TextItem;

    /// <summary>
    /// Image object
    /// </summary>
    public RData m_ImageItem;

    /// <summary>
    /// Load Items
    /// </summary>
    /// <returns>inherited coroutine</returns>
    protected override IEnumerator LoadItems()
    {
        // Both templates must finish loading before LoadContents asks for the news. Initialize
        // waits on this coroutine.
        yield return m_TextItem.Load();
        yield return m_ImageItem.Load();
    }

    protected override void DisposeItems()
    {
        m_TextItem.Dispose();
        m_ImageItem.Dispose();
    }

    /// <summary>
    /// Load the contents of html in image and text format
    /// </summary>
    protected override void LoadContents()
    {
        ShowLoading();
        HubData.Instance.GetNewsItems(false,
                (result, aHubItemData) =>
                {
                    // On failure the panel shows the connection popup and message box instead of
                    // an empty list.
                    if (result == EAsyncResult.SUCCESS)
                        PopulateContainer(aHubItemData, m_Container, GetItem);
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
        // Every news entry, with or without an image, uses the text item template.
        return m_TextItem.target;
    }
}

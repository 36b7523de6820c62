using FrimaEngine;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Brief videos panel of Hub
/// </summary>
public class HubBriefVideosPanel : HubItemsLoader
{
    /// <summary>
    /// Container of video
    /// </summary>
    public VerticalLayoutGroup m_Container;

    /// <summary>
    /// Video object
    /// </summary>
    public RData m_BriefItem;

    /// <summary>
    /// Load Items
    /// </summary>
    /// <returns>inherited coroutine</returns>
    protected override IEnumerator LoadItems()
    {
        // The video template must be loaded before LoadContents runs, because GetItem returns its
        // target.
        yield return m_BriefItem.Load();
    }

    protected override void DisposeItems()
    {
        m_BriefItem.Dispose();
    }

    /// <summary>
    /// Load the contents of html in image and text format
    /// </summary>
    protected override void LoadContents()
    {
        ShowLoading();
        HubData.Instance.GetVideoItems(false,
                (result, aHubItemData) =>
                {
                    // A failed request shows the shared error popup and the message box. A success
                    // fills the container, capped by m_MaxItemsCount.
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
        // Every video entry uses the same brief item template, whatever its data.
        return m_BriefItem.target;
    }
}

/*
 * Loads the two video item prefabs, fetches the video list and splits it. The first
 * NB_VIDEO_FEATURED entries go into the horizontal featured strip and the rest into the grid
 * below. The HubItemsLoader base drives loading, content population and disposal through these
 * overrides. The two Get callbacks give PopulateContainer the prefab to clone for each container.
 */
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;
using I2.Loc;
using UnityEngine;

public class HubVideosScreen : HubItemsLoader {

	/// <summary>
	/// Number of leading videos routed to the top container. With 5 videos, indices 0 to 2 go on
	/// top and 3 to 4 go into the grid.
	/// </summary>
	public const int NB_VIDEO_FEATURED = 3;

    public UnityEngine.UI.HorizontalLayoutGroup m_VideoContainerTop;
    public UnityEngine.UI.GridLayoutGroup m_VideoContainerBottom;

    public RData m_VideoItem;
    public RData m_VideoFeaturedItem;
    
    protected override IEnumerator LoadItems() {
        // The prefabs load one after the other, so both targets exist before LoadContents clones
        // them.
        yield return m_VideoItem.Load();
        yield return m_VideoFeaturedItem.Load();
    }

    protected override void DisposeItems() {
    	m_VideoItem.Dispose();
    	m_VideoFeaturedItem.Dispose();
    	// Called after both disposals so the released prefab assets can be unloaded.
    	Resources.UnloadUnusedAssets();
    }

	protected override void LoadContents() { 
		HubData.Instance.GetVideoItems(false, ( (resultStatus, videos) => {
			if (resultStatus == EAsyncResult.SUCCESS) {
				// An empty list shows an info popup and fills neither container.
				if (videos.Length <= 0) {
					MonoSingleton<PopupManagerGame>.Instance.ShowInfoPopup(LocalizationManager.GetTermTranslation("NEXOBladeBonus/ErrorPopup/Title"), LocalizationManager.GetTermTranslation("MainMenu/BriefVideosDefault"));
					return;
				}

                var videosFeature = new List<HubItemData>();
                var videosDefault = new List<HubItemData>();

				for (int i = 0; i < videos.Length; i++) {
					if (i < NB_VIDEO_FEATURED) {
						videosFeature.Add(videos[i]);
					} else {
						videosDefault.Add(videos[i]);
					}
                }

				PopulateContainer(videosFeature.ToArray(), m_VideoContainerTop, GetItemForTopContainer);
                PopulateContainer(videosDefault.ToArray(), m_VideoContainerBottom, GetItemForBottomContainer);
			} else {
				ShowMessage();
			}
		}));

        // The parent of the top container carries the horizontal scroll snap. Invalidate is called
        // here, once the request is issued, not from its callback.
        m_VideoContainerTop.transform.parent.GetComponent<UnityEngine.UI.Extensions.HorizontalScrollSnap>().Invalidate();
	}

	/// <summary>
	/// The item data is ignored, so every entry in a container uses the same prefab.
	/// </summary>
	UnityEngine.Object GetItemForTopContainer(HubItemData aHubItemData) {
		return (UnityEngine.Object) m_VideoFeaturedItem.target;
	}

	UnityEngine.Object GetItemForBottomContainer(HubItemData aHubItemData) {
		return (UnityEngine.Object) m_VideoItem.target;
	}
}

/*
 * Loading screen. Awake shows a random tip or hides the tip box, as the transition manager asks,
 * and swaps in the background sprite mapped to the current mission, if there is one. OnDestroy
 * unloads the textures of both referenced atlases at the resolution in use. InitInfos is
 * overridden with an empty body, so it does nothing with the screen infos.
 */
using UnityEngine;
using FrimaEngine;
using TMPro;

public class LoadingTransitionScreen : UIScreen {
    public TextMeshProUGUI LoadingLabel;
    public GameObject TipsContainer;
    public TextMeshProUGUI TipsLabel;

    public ImageIgloo m_LoadingScreenSprite;
    public ImageIgloo m_LoadingAtlasRef;

    void Awake() {
        if (MonoSingleton<LoadingTransitionManager>.Instance.ShowLoadingTips) {
            ShowLoadingTip(MonoSingleton<LoadingTransitionManager>.Instance.GetRandomLoadingTip());
        } else {
            HideLoadingTip();
        }

        MissionData mission = MonoSingleton<CombatTransitionManager>.Instance.CurrentMissionData;
        if (mission != null) {
			// The mission's sprite key is looked up in the map twice, once for the atlas and once
			// for the sprite name.
			m_LoadingScreenSprite.ChangeAtlasAndSprite(LoadingScreenSpriteMap.GetValue(mission.m_LoadingScreenSprite).m_Atlas, LoadingScreenSpriteMap.GetValue(mission.m_LoadingScreenSprite).m_SpriteName);
        }
    }

	protected override void OnDestroy() {
		AtlasData atlasData = null;

		if (m_LoadingScreenSprite != null) {
			atlasData = m_LoadingScreenSprite.m_Atlas.GetAtlasData(ResolutionManager.BestResolutionIndex);
			Resources.UnloadAsset(atlasData.m_Texture.target as Texture);
		}

		if (m_LoadingAtlasRef != null) {
			atlasData = m_LoadingAtlasRef.m_Atlas.GetAtlasData(ResolutionManager.BestResolutionIndex);
			Resources.UnloadAsset(atlasData.m_Texture.target as Texture);
		}

		base.OnDestroy();
	}

	public override void InitInfos(object a_Infos)
	{
	}

	/// <summary>
	/// A null tip keeps the label's current text but still shows the container.
	/// </summary>
	void ShowLoadingTip(string aLoadingTips = null) {
        if (aLoadingTips != null) {
            TipsLabel.text = aLoadingTips;
        }

        TipsContainer.SetActive(true);
    }

    void HideLoadingTip() {
        TipsContainer.SetActive(false);
    }
}

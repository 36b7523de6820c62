/*
 * Plays a randomly numbered touchpoint video, but only when no video is already playing, and
 * listens for the result. On completion it shows a reward popup whose amount comes from
 * LootManager. On completion or error it removes its handlers and re-enables m_Fortrex controls.
 */
using UnityEngine;
using System;
using FrimaEngine;

public class TouchPointManager : MonoSingleton<TouchPointManager>
{
    public int MaxNumberID;
    private const string VIDEO_NAME = "Touchpoint_{0}";

    public bool m_PlayVideoFromDeviceCache;
    public LocalizationID m_RewardPopupTitleID;

    protected override void Init()
    {
        
    }

    public string PlayRandomTouchPointVideo()
    {
        string videoName = string.Empty;

        // If a video is already playing, it returns string.Empty and subscribes nothing.
        if (!MonoSingleton<VideoPlaybackManager>.Instance.IsPlaying)
        {
            int id = 6;
            // The int Range upper bound is exclusive, so ids run from 1 to MaxNumberID and any 6
            // is drawn again. With MaxNumberID 8 a draw of 3 gives "Touchpoint_3".
            while (id == 6)
				id = UnityEngine.Random.Range (1, MaxNumberID + 1);
            
            videoName = string.Format(TouchPointManager.VIDEO_NAME, id);
            // ClearEvents undoes these subscriptions when playback ends or fails.
            MonoSingleton<VideoPlaybackManager>.Instance.OnVideoPlaybackCompleted += OnVideoCompleted;
            MonoSingleton<VideoPlaybackManager>.Instance.OnVideoPlaybackError += OnVideoError;

            if (m_PlayVideoFromDeviceCache)
            {
                MonoSingleton<VideoPlaybackManager>.Instance.PlayVideoFromDeviceCache(videoName, false);
            }
            else
            {
                MonoSingleton<VideoPlaybackManager>.Instance.PlayVideo(videoName);
            }
        }

        return videoName;
    }

    private void OnVideoCompleted(string aVideoPath)
    {
        ClearEvents();

        int amount = MonoSingleton<LootManager>.Instance.TouchpointVideoMemoryBits();
        MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.RewardPopup, new object[] { m_RewardPopupTitleID.Text, amount });

		MonoSingleton<WorldMapManager>.Instance.m_Fortrex.EnableControls();
    }

    private void OnVideoError(string aVideoPath)
    {
        ClearEvents();

		MonoSingleton<WorldMapManager>.Instance.m_Fortrex.EnableControls();
    }

    private void ClearEvents()
    {
        MonoSingleton<VideoPlaybackManager>.Instance.OnVideoPlaybackCompleted -= OnVideoCompleted;
        MonoSingleton<VideoPlaybackManager>.Instance.OnVideoPlaybackError -= OnVideoCompleted;
        MonoSingleton<VideoPlaybackManager>.Instance.OnVideoPlaybackError -= OnVideoError;
    }
}

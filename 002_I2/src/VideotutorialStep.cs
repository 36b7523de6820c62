/*
 * Tutorial step that plays a video and completes when playback ends, stops or fails. Begin hooks
 * the playback manager's events, can register a percentage that reveals a scan button and a
 * percentage that starts a loop, then plays the video. When both the stop and the loop percentages
 * have been reached, the video keeps rewinding to m_StartLoopTimeMilli every m_LoopTime seconds.
 * Pressing the scan button seeks to m_2sdPartTimeMilli and logs how long the player waited. On
 * completion, UnlockedPower is granted once, the scan screen is hidden and the next sub-step
 * plays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;
using I2.Loc;
using UnityEngine;

public class VideoTutorialStep : AbstractTutorialStep
{
    private const float SEC_TO_MILLI = 1000f;
    private const string VIDEO_ERROR_TITLE = "Error/VideoPlayBack/Title";
    private const string VIDEO_ERROR_DESC  = "Error/VideoPlayBack/Desc";

    public string VideoPath;
    public bool m_PlayFromAppCache = true;
    public EPower UnlockedPower;
    public bool m_IsLocalizedVideo;
    /// <summary>
    /// These percentage triggers are off when zero or less, which is the default.
    /// </summary>
    public int PercentVideoStop = -1;
    public int m_PercentVideoLoop = -1;
    /// <summary>
    /// The loop bounds are in milliseconds. The defaults give m_LoopTime = (20014 - 18004) / 1000 =
    /// 2.01 seconds.
    /// </summary>
    public int m_StartLoopTimeMilli = 18004;
    public int m_StopLoopTimeMilli = 20014;
    public int m_2sdPartTimeMilli = 21000;

    /// <summary>
    /// Seconds between rewinds to m_StartLoopTimeMilli; Begin computes it.
    /// </summary>
    private float m_LoopTime;
    /// <summary>
    /// Makes the power be granted at most once, however many completion paths fire.
    /// </summary>
    private bool mUnlockedPowerSet;
    /// <summary>
    /// Holds while the step waits for the scan button. The button click and ClearListeners release
    /// it, ending the rewind loop.
    /// </summary>
    private bool m_LockedLoop;
    private VideoPowerScanScreen mPowerScaneButtonScreen;

    #region Unity Listener
    public override void Dispose()
    {
        ClearListeners();
        if (mPowerScaneButtonScreen != null)
        {
            // Unhooked only if the screen was obtained.
            mPowerScaneButtonScreen.OnButtonClick -= OnPowerScanButtonClick;
        }
        base.Dispose();
    }

    public override void Begin(bool aReset = false)
    {
        VideoPlaybackManager playbackVideo = MonoSingleton<VideoPlaybackManager>.Instance;
        mUnlockedPowerSet = false;

        playbackVideo.OnVideoPlaybackCompleted += OnVideoCompleted;
        playbackVideo.OnVideoPlaybackError += OnVideoError;
        playbackVideo.OnVideoPlaybackStop += OnVideoStopped;
        m_LoopTime = (m_StopLoopTimeMilli - m_StartLoopTimeMilli) / SEC_TO_MILLI;

        if (PercentVideoStop > 0)
        {
            playbackVideo.AddPlaybackSeekPositionListener(PercentVideoStop, OnVideoSeekPositionReached);
            // The scan screen is loaded and hidden up front, so it is ready when the stop
            // percentage is reached.
            MonoSingleton<CoroutineManager>.Instance.StartCoroutine(GetScanButtonScreen());
        }

        if (m_PercentVideoLoop > 0)
        {
            playbackVideo.AddPlaybackSeekLoopPositionListener(m_PercentVideoLoop, OnVideoSeekPositionLoopReached);
        }

        if (m_PlayFromAppCache)
        {
            playbackVideo.PlayVideoFromDeviceCache(VideoPath, false, m_IsLocalizedVideo);
        }
        else
        {
            playbackVideo.PlayVideo(VideoPath, false);
        }

        base.Begin(false); //Compensation for the Play video being asynchrone - MIGHT BREAK THIS!
    }

    private IEnumerator GetScanButtonScreen()
    {
        Coroutine<UIScreen> screenLoader = ScreenManager.Instance.ShowAndGetScreen(EScreenMap.Value[EScreen.VideoPowerScanScreen].m_Screen);

        yield return screenLoader.coroutine;

        mPowerScaneButtonScreen = screenLoader.Value as VideoPowerScanScreen;
        mPowerScaneButtonScreen.Hide();
    }

    private void OnVideoCompleted(string aVideoPath)
    {
        // Matching is by substring, so any reported path containing VideoPath counts.
        if (aVideoPath.IndexOf(VideoPath) != -1)
        {
            ClearListeners();
            ValidateCompletion();
        }
    }

    private void OnVideoError(string aVideoPath)
    {
        if (aVideoPath.IndexOf(VideoPath) != -1)
        {
            Debug.LogWarning("There was an error playing this video: " + VideoPath);
            ClearListeners();
            string titleMsg = LocalizationManager.GetTermTranslation(VIDEO_ERROR_TITLE);
            string messageMsg = string.Format(LocalizationManager.GetTermTranslation(VIDEO_ERROR_DESC), 4);                
            // Completion waits until the player closes the error popup.
            MonoSingleton<PopupManagerGame>.Instance.ShowInfoPopup(titleMsg, (messageMsg + " " + VideoPath), OnVideoErrorPopupClosed);
        }
    }

    private void OnVideoErrorPopupClosed()
    {
        ValidateCompletion();
    }

    /// <summary>
    /// Stop events carry no path, so any stop while subscribed completes the step.
    /// </summary>
    private void OnVideoStopped()
    {
        ClearListeners();
        ValidateCompletion();
    }

    private void OnVideoSeekPositionReached(int aPercentValue)
    {
        // The loop is locked before the button appears, so WaitPlayerScan keeps rewinding until
        // the click.
        m_LockedLoop = true;
        MonoSingleton<CoroutineManager>.Instance.StartCoroutine(ShowPowerScanButtonUI());
    }

    private void OnVideoSeekPositionLoopReached(int aPercentValue)
    {
        MonoSingleton<CoroutineManager>.Instance.StartCoroutine(WaitPlayerScan());
    }

    private IEnumerator WaitPlayerScan()
    {
        // The flag is rechecked after each wait. With the defaults this seeks to 18004 ms every
        // 2.01 s until it is released.
        while (m_LockedLoop)
        { 
            MonoSingleton<VideoPlaybackManager>.Instance.SeekPosition(m_StartLoopTimeMilli);
            yield return new WaitForSeconds(m_LoopTime);
        }
    }

    private IEnumerator ShowPowerScanButtonUI()
    {
        // Polls once per frame until GetScanButtonScreen has supplied the screen.
        while (mPowerScaneButtonScreen == null)
        {
            yield return new WaitForEndOfFrame();
        }
        mPowerScaneButtonScreen.OnButtonClick += OnPowerScanButtonClick;
        mPowerScaneButtonScreen.Show();
        // Starts timing the player's wait. OnPowerScanButtonClick ends the timing and logs it as
        // Duration.
        MonoSingleton<AnalyticsManager>.Instance.BeginLogEvent(AnalyticsEvent.TotalPlaytime);
        MonoSingleton<TutorialManager>.Instance.ShowTutorialArrow(mPowerScaneButtonScreen.ScanButton.transform, mPowerScaneButtonScreen.m_ScreenCameras[0],
             TutorialArrowScreen.ArrowOrientation.Up, 100);
    }

    private void OnPowerScanButtonClick()
    {
        mPowerScaneButtonScreen.OnButtonClick -= OnPowerScanButtonClick;
        HideVideoPowerScanScreen();
        m_LockedLoop = false;
        // Jumps past the looped segment to the second part of the video.
        MonoSingleton<VideoPlaybackManager>.Instance.SeekPosition(m_2sdPartTimeMilli);
        string[] parameter;
        MonoSingleton<AnalyticsManager>.Instance.CreateParameterArray(2, out parameter, true);
        MonoSingleton<AnalyticsManager>.Instance.SetupParameter("Duration", MonoSingleton<AnalyticsManager>.Instance.GetEventDuration(AnalyticsEvent.TotalPlaytime).ToString(), 2, ref parameter);
        MonoSingleton<AnalyticsManager>.Instance.EndLogEventWithParameters(AnalyticsEvent.TotalPlaytime, parameter);
    }
    #endregion

    private void ClearListeners()
    {
        VideoPlaybackManager playbackVideo = MonoSingleton<VideoPlaybackManager>.Instance;
        playbackVideo.OnVideoPlaybackCompleted -= OnVideoCompleted;
        playbackVideo.OnVideoPlaybackError -= OnVideoError;
        playbackVideo.OnVideoPlaybackStop -= OnVideoStopped;
        // Also releases the loop, so no rewinding continues once the listeners are gone.
        m_LockedLoop = false;
    }

    protected override void OnDialogCompleted()
    {
    }

    void ValidateCompletion()
    {
        // UnlockedPower of NONE grants nothing. Otherwise the power is recorded as unlocked,
        // scanned only if it was not already unlocked, and, if it is the initial power, placed in
        // inventory slot 0.
        if (!mUnlockedPowerSet && UnlockedPower != EPower.NONE)
        {
            PowerSelectorManager.PowerUnlocked = PowerUtil.GetPowerData(UnlockedPower);
            if (!ProgressionManager.PowerProgressionManager.IsPowerUnlocked(UnlockedPower))
            {
                ProgressionManager.PowerProgressionManager.ScanPower(UnlockedPower);
            }
            else
            {
                Debug.Log("Tutorial in unlocking an already unlocked power, skip scanning process");
            }
            if (UnlockedPower == TutorialManager.INITIAL_POWER)
            {
                MonoSingleton<InventoryManager>.Instance.SetPowerAtIndex(0, TutorialManager.INITIAL_POWER);
            }
            mUnlockedPowerSet = true;
        }

        HideVideoPowerScanScreen();
        PlayNextSubStep();
    }

    private void HideVideoPowerScanScreen()
    {
        // Clearing the reference makes a second call do nothing.
        if (mPowerScaneButtonScreen != null)
        {
            ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.VideoPowerScanScreen].m_Screen);
            mPowerScaneButtonScreen = null;
            MonoSingleton<TutorialManager>.Instance.HideTutorialMarker();
        }
    }
}

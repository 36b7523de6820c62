/*
 * Sends seek, pause, resume and stop to the video playback manager, showing either the resume
 * button or the pause button. Tapping the video toggles the bar through m_IsControlBarVisible.
 * Show and Hide do not update that flag, so the next tap may leave the bar as it is. While a video
 * plays, Update sets the buttons from the manager's paused state every frame.
 */
using FrimaEngine;
using UnityEngine;

public class VideoPlaybackControllerScreen : UIScreen
{
    public GameObject m_ButtonBar;
    public ButtonIgloo m_ResumeButton;
    public ButtonIgloo m_PauseButton;

    private bool m_IsControlBarVisible = false;

    public void Show()
    {
        m_ButtonBar.SetActive(true);
    }

    public void Hide()
    {
        m_ButtonBar.SetActive(false);
    }

    public void OnBackwardClick()
    {
        // Seeking works in percent with steps of 5. For example, 3 goes to 0.
        int lSeekPos = Mathf.Max(MonoSingleton<VideoPlaybackManager>.Instance.GetSeekPercentPosition() - 5, 0);
        MonoSingleton<VideoPlaybackManager>.Instance.SeekPosition(lSeekPos);
    }

    public void OnForwardClick()
    {
        // Capped at 99. For example, 97 goes to 99.
        int lSeekPos = Mathf.Min(MonoSingleton<VideoPlaybackManager>.Instance.GetSeekPercentPosition() + 5, 99);
        MonoSingleton<VideoPlaybackManager>.Instance.SeekPosition(lSeekPos);
    }

    public void OnResumeClick()
    {
        MonoSingleton<VideoPlaybackManager>.Instance.ResumeVideo();
        m_ResumeButton.gameObject.SetActive(false);
        m_PauseButton.gameObject.SetActive(true);
    }

    public void OnPauseClick()
    {
        MonoSingleton<VideoPlaybackManager>.Instance.PauseVideo();
        m_ResumeButton.gameObject.SetActive(true);
        m_PauseButton.gameObject.SetActive(false);
    }

    public void OnStopClick()
    {
        MonoSingleton<VideoPlaybackManager>.Instance.StopVideo();
        // After a stop only resume is offered, the same as when paused.
        m_ResumeButton.gameObject.SetActive(true);
        m_PauseButton.gameObject.SetActive(false);
    }

    public void OnVideoClick()
    {
        m_IsControlBarVisible = !m_IsControlBarVisible;
        m_ButtonBar.SetActive(m_IsControlBarVisible);
    }

    private void Update()
    {
        if (MonoSingleton<VideoPlaybackManager>.Instance.IsPlaying)
        {
            bool lIsPaused = MonoSingleton<VideoPlaybackManager>.Instance.IsPaused;
            m_ResumeButton.gameObject.SetActive(lIsPaused);
            m_PauseButton.gameObject.SetActive(!lIsPaused);
        }
    }
}

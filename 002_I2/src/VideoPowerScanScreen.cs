/*
 * Shows a scan button that raises OnButtonClick. Start places its camera one depth above the video
 * camera so it draws over the video.
 */
using System;
using FrimaEngine;

public class VideoPowerScanScreen : UIScreen
{
    public ButtonIgloo ScanButton;

    public event Action OnButtonClick;

    private void Start()
    {
        m_ScreenCameras[0].depth = MonoSingleton<VideoPlaybackManager>.Instance.VideoCameraDepth + 1;
    }

    public void ButtonClick()
    {
        if (OnButtonClick != null)
        {
            OnButtonClick();
        }
    }

    public void Show()
    {
        this.gameObject.SetActive(true);
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }
}

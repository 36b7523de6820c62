using System;
using UnityEngine;
using FrimaEngine;
using TMPro;

public class ComingSoonScreen : UIScreen
{
    public string m_VideoPath;
    public GameObject m_MovieButton;
    public TextMeshProUGUI m_TitleLabel;
    public LocalizationID m_TitleLocID;
    public TextMeshProUGUI m_BodyLabel;
    public LocalizationID m_BodyLocID;

    private bool m_DisplayVideoButton;

    /// <summary>
    /// This function is overridden to be able to parse the "Infos" the screen can receive, in this case a bool to
    /// show the movie play button or not
    /// </summary>
    /// <param name="a_Infos">Screen infos</param>
    public override void InitInfos(object a_Infos)
    {
        // a_Infos must be an object[] with at least one element; the first goes through
        // Convert.ToBoolean, so either a bool or a "true"/"false" string works.
        object[] aConverted = (object[])a_Infos;
        this.m_DisplayVideoButton = Convert.ToBoolean(aConverted[0]); // First value : Display or not the video button
        // Labels and the button are set up only here, so the screen shows correct content only
        // after infos arrive.
        this.Setup();
    }

    private void Setup()
    {
        this.SetupButtons();
        this.LocalizeLabels();
    }

    private void SetupButtons()
    {
        // Movie button
        this.m_MovieButton.SetActive(this.m_DisplayVideoButton);
    }

    private void LocalizeLabels()
    {
        this.m_TitleLabel.text = this.m_TitleLocID.Text;
        this.m_BodyLabel.text = this.m_BodyLocID.Text;
    }

    public void MovieButton()
    {
        // With no video path set, the button does nothing.
        if (string.IsNullOrEmpty(this.m_VideoPath))
        {
            return;
        }

        MonoSingleton<VideoPlaybackManager>.Instance.PlayVideoFromDeviceCache(this.m_VideoPath, false, false);
    }

    public void CloseButton()
    {
        // Closing also hands control back to the world-map character; the two steps go together.
        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
        MonoSingleton<WorldMapManager>.Instance.m_Fortrex.EnableControls();
    }
}

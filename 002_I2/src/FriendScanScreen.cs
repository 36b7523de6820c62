/*
 * Shows a power being shared as a QR code. Start saves the main camera position, prepares a timer
 * with the QR expiration delay and hooks the back button. SetPower either plays the share tutorial
 * video on first use, or fills in the name, star icon and colors and asks PowerSharer for a QR
 * texture. OnQRCodeGenerated then runs StartPowerShare, which spawns the effect, waits its
 * duration, and only then allows magnifying and registers the timer. Leaving destroys the effect
 * and returns to the previous scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using FrimaEngine;
using TMPro;

public class FriendScanScreen : UIScreen
{
    /// <summary>
    /// Played by PlayVideo both for the first-time tutorial and from the help button.
    /// </summary>
    private const string VIDEO_NAME = "Touchpoint_8";

    /// <summary>
    /// Sprite names chosen in DisplayStar from the power's color.
    /// </summary>
    private const string GREEN_STAR_NAME = "UiStarGreen_Ui";
    private const string YELLOW_STAR_NAME = "UiStarYellow_Ui";
    private const string WHITE_STAR_NAME = "UiStarWhite_Ui";
    private const string RED_STAR_NAME = "UiStarRed_Ui";
    private const string BLUE_STAR_NAME = "UiStarBlue_Ui";


    // -------------
    // C# Public Members
    // -------------
    public ButtonIgloo m_BackButton;
    public AnimationCurve m_LerpCurve;
    public TextMeshProUGUI m_PowerName;
    public GameObject IconFamilyColor;
    public TextMeshProUGUI m_StarLabel;

    /// <summary>
    /// Set once the effect is spawned. QuitScreen destroys it, and disposes m_PowerShareFX, only
    /// when it is non-null.
    /// </summary>
    public GameObject m_PowerShareFXInstance = null;
    public RData m_PowerShareFX = null;
    public GameObject m_ZoomIn;
    public GameObject m_ZoomOut;

    /// <summary>
    /// Seconds the effect plays before magnify is allowed; the same value is also passed to
    /// PowerSharer.GenerateQRCode.
    /// </summary>
    public float m_PowerShareFXDuration = 4.0f;

    // -------------
    // C# Private Members
    // -------------

    private readonly Vector3 MAGNIFY_POSITION = new Vector3(0, 0.75f, -2.51f);
    private PersistentTimer m_Timer = null;
    private Camera m_MainCamera = null;
    private Vector3 m_MainCameraPosition = Vector3.zero;
    private Texture2D m_PowerTexture = null;
    private Texture2D m_CodeTexture = null;
    private Color m_CodeBGColor;
    /// <summary>
    /// m_MagnifyToggle is true while zoomed in. m_CanMagnify blocks magnify input until the effect
    /// has played and while a camera move is running.
    /// </summary>
    private bool m_MagnifyToggle;
    private bool m_CanMagnify;
    private EPower m_Power;
    private int m_PowerLevel;

    public void Start()
    {
        m_MagnifyToggle = false;
        m_CanMagnify = false;
        m_MainCamera = Camera.main;
        // Saved before any zoom so that zooming out returns here.
        m_MainCameraPosition = m_MainCamera.transform.position;
        MonoSingleton<UnityScreenManagerGame>.Instance.HideTransition();
        m_Timer = new PersistentTimer("UnnamedTimer");
        // The duration is set here, but the timer is only registered at the end of
        // StartPowerShare.
        m_Timer.Duration = System.TimeSpan.FromSeconds(PowerSharer.QR_CODE_EXPIRATION_DELAY);      
        MonoSingleton<GameAudioManager>.Instance.Play2DSound("Friend_QR", 1.0f);
        // Removed again in both OnDestroy and QuitScreen.
        MonoSingleton<InputManager>.Instance.OnBackButtonPressed += OnBackButtonClicked;
    }

    private IEnumerator StartPowerShare()
    {
        // Waits for the asset to load so that Instantiate has a target.
        yield return m_PowerShareFX.Load();
        m_PowerShareFXInstance = Object.Instantiate(m_PowerShareFX.target) as GameObject;
        m_PowerShareFXInstance.transform.position = Vector3.zero;
        FriendScanPowerShareFX powerShareFX = m_PowerShareFXInstance.GetComponent<FriendScanPowerShareFX>();
        powerShareFX.SetCode(m_PowerTexture, m_CodeTexture, m_CodeBGColor);
        yield return new WaitForSeconds(m_PowerShareFXDuration);
        m_CanMagnify = true;
        // Registering here means the expiry timer is watched only after a QR code exists and the
        // effect has played.
        MonoSingleton<TimeManager>.Instance.RegisterTimerListener(m_Timer, HandleTimerComplete, true);
    }

    private void Destroy()
    {
        MonoSingleton<TimeManager>.Instance.UnregisterTimerListener(m_Timer, HandleTimerComplete);
    }

    private void HandleTimerComplete(PersistentTimer aTimer)
    {
        // Unregisters on completion, so each registration triggers this callback at most once.
        MonoSingleton<TimeManager>.Instance.UnregisterTimerListener(m_Timer, HandleTimerComplete);
    }

    public void SetPower(EPower aPower)
    {
        m_Power = aPower;
        // On first use the tutorial video plays instead. OnTouchPointVideoCompleted then completes
        // the step and calls SetPower again with the stored m_Power, so the power is displayed
        // after the video.
        if (!MonoSingleton<TutorialManager>.Instance.IsSingleTutorialComplete(ETutorialStep.SharePower))
        {
            MonoSingleton<TutorialManager>.Instance.StartSingleTutorialStep(ETutorialStep.SharePower);
            PlayVideo();
            return;
        }
        PowerData powerData = PowerUtil.GetPowerData(aPower);
        PowerColorData powerColorData = EPowerColorMap.GetPowerColorData(powerData.PowerColor);
        // When the power's color has no color data, nothing is filled in and no QR code is
        // requested.
        if (powerColorData != null)
        {
            m_PowerName.text = powerData.m_PowerNameLocID.Text;
            m_PowerName.color = powerColorData.m_TextColor;
            // Passing the top color twice and then the bottom color twice makes the gradient run
            // vertically.
            m_PowerName.colorGradient = new VertexGradient(powerColorData.m_TextGradientColorTop, powerColorData.m_TextGradientColorTop, powerColorData.m_TextGradientColorBottom, powerColorData.m_TextGradientColorBottom);
            m_PowerName.fontMaterial = MonoSingleton<FontConfigManager>.Instance.GetLocalizedMaterial(powerColorData.m_TextOutlineMaterial);
            DisplayStar(powerData.PowerID);
            m_PowerTexture = powerData.PowerShieldTexture.target as Texture2D;
            m_CodeBGColor = powerColorData.m_QRCodeBGColor;
            // The texture arrives through OnQRCodeGenerated.
            PowerSharer.GenerateQRCode(aPower, powerColorData.m_QRCodeBGColor, powerColorData.m_QRCodeFGColor, m_PowerShareFXDuration, OnQRCodeGenerated);
            
        }
    }

    private void OnQRCodeGenerated(Texture2D aCode)
    {
        // A null code starts no effect, so m_CanMagnify stays false and magnify does nothing.
        if (aCode != null)
        {
            m_CodeTexture = aCode;
            base.StartCoroutine(StartPowerShare());
        }
    }
    
    private void DisplayStar(EPower aPower)
    {

        // The icon is hidden while its sprite and count change, then shown again below.
        IconFamilyColor.SetActive(false);
        PowerProgression powerProgression = ProgressionManager.PowerProgressionManager.GetProgression(aPower);

        m_PowerLevel = powerProgression.StarCount;

        ImageIgloo iglooIcon = IconFamilyColor.GetComponent<ImageIgloo>();
        PowerData powerData = PowerUtil.GetPowerData(aPower);
        // A color outside these five leaves the current sprite unchanged.
        switch (powerData.PowerColor)
        {
            case EPowerColor.BLUE:
                iglooIcon.ChangeSprite(BLUE_STAR_NAME);
                break;
            case EPowerColor.GREEN:
                iglooIcon.ChangeSprite(GREEN_STAR_NAME);
                break;
            case EPowerColor.RED:
                iglooIcon.ChangeSprite(RED_STAR_NAME);
                break;
            case EPowerColor.WHITE:
                iglooIcon.ChangeSprite(WHITE_STAR_NAME);
                break;
            case EPowerColor.YELLOW:
                iglooIcon.ChangeSprite(YELLOW_STAR_NAME);
                break;
        }

        IconFamilyColor.SetActive(true);

        // Expects the star count label on the icon's second child (index 1); GetChild needs at
        // least two children to exist.
        TextMeshProUGUI label = IconFamilyColor.transform.GetChild(1).gameObject.GetComponent<TextMeshProUGUI>();
        if(label != null)
        {
            label.text = powerProgression.StarCount.ToString();
        }
    }
    
    public void OnBackButtonClicked()
    {
        if (m_BackButton.interactable)
        {
            // Back is ignored while the Loading screen is present or a video is playing.
            if (!ScreenManager.Instance.ContainsScreen(EScreenMap.GetValue(EScreen.Loading).m_Screen) && !MonoSingleton<VideoPlaybackManager>.Instance.IsPlaying)
            {
                QuitScreen();
            }
        }
    }

    protected override void OnDestroy()
    {
        MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= OnBackButtonClicked;
        base.OnDestroy();
    }

    /// <summary>
    /// Helper function to quit the screen as properly as possible
    /// </summary>
    private void QuitScreen()
    {
        MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= OnBackButtonClicked;
        if(m_PowerShareFXInstance != null){
            // Called with an argument, this resolves to Unity's Object.Destroy rather than the
            // parameterless private Destroy.
            Destroy(m_PowerShareFXInstance);
            m_PowerShareFX.Dispose();
        }
        MonoSingleton<GameAudioManager>.Instance.Play2DMusic(EMusic.InFortexMusic.ToString(), 1.0f);
        MonoSingleton<UnityScreenManagerGame>.Instance.GoToPreviousScene(true);
    }

    public void OnHelpButtonClick()
    {
        PlayVideo();
    }

    public void OnMagnifyButtonClick()
    {
        if (m_CanMagnify)
        {
            Vector3 positionToGo = Vector3.zero;
            // Zooms in to MAGNIFY_POSITION when zoomed out, and back to the saved camera position
            // otherwise.
            if (!m_MagnifyToggle)
            {
                positionToGo = MAGNIFY_POSITION;
            }
            else
            {
                positionToGo = m_MainCameraPosition;
            }
            m_MagnifyToggle = !m_MagnifyToggle;
            // Only one of the zoom-in and zoom-out icons is visible, matching the new state.
            m_ZoomIn.SetActive(!m_MagnifyToggle);
            m_ZoomOut.SetActive(m_MagnifyToggle);
            base.StartCoroutine(GoToCameraPosition(positionToGo));
        }
    }

    private IEnumerator GoToCameraPosition(Vector3 aPosTogo)
    {
        float time = 0;
        float curveValue = 0;
        // Blocks further magnify clicks until the camera arrives.
        m_CanMagnify = false;
        while (Vector3.Distance(m_MainCamera.transform.position, aPosTogo) > 0.1f)
        {
            time += Time.deltaTime;
            // The curve, read at elapsed seconds, gives the fraction of the remaining distance to
            // cover this frame; with 0.1 the camera moves 10% of what is left.
            curveValue = m_LerpCurve.Evaluate(time);
            m_MainCamera.transform.position = Vector3.Lerp(m_MainCamera.transform.position, aPosTogo, curveValue);
            yield return 0;
        }

        // Snaps the last stretch under 0.1 units exactly onto the target.
        m_MainCamera.transform.position = aPosTogo;
        m_CanMagnify = true;
    }

    public void OnTouchPointVideoCompleted(string aVideoName)
    {
        if (!MonoSingleton<TutorialManager>.Instance.IsSingleTutorialComplete(ETutorialStep.SharePower))
        {
            MonoSingleton<TutorialManager>.Instance.CompleteSingleTutorial(ETutorialStep.SharePower);
            SetPower(m_Power);
        }
        // The same handler serves completion and error, so a failed video still completes the
        // tutorial step and unsubscribes.
        MonoSingleton<VideoPlaybackManager>.Instance.OnVideoPlaybackCompleted -= OnTouchPointVideoCompleted;
        MonoSingleton<VideoPlaybackManager>.Instance.OnVideoPlaybackError -= OnTouchPointVideoCompleted;
    }

    private void PlayVideo()
    {
        string videoName = FriendScanScreen.VIDEO_NAME;
        MonoSingleton<VideoPlaybackManager>.Instance.OnVideoPlaybackCompleted += OnTouchPointVideoCompleted;
        MonoSingleton<VideoPlaybackManager>.Instance.OnVideoPlaybackError += OnTouchPointVideoCompleted;
        MonoSingleton<VideoPlaybackManager>.Instance.PlayVideoFromDeviceCache(videoName, false, false);
    }
}

#define ENABLE_CRITTERCISM

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Vuforia;
using FrimaEngine;

/// <summary>
/// Class to manage all the state about the AR Scanning mechanic
/// from using the camera and detecting shield until scan it and spawn
/// and effect and khight animation
/// </summary>
public class ShieldScanner : MonoBehaviour
{
    // Temp hard wiring Lenovo yoga 2 camera texture issue
    private const string LENOVO_YOGA_2_DEVICE_NAME = "LENOVO YOGA Tablet 2";
    private const float WAITING_SETTING_DURATION = 1f;

    private enum ScannerState
    {
        Initialization,
        IntroAnimation,
        ReadyToScan,
        WaitingForScanResult,
        ShieldNotAvailable,
        Scanning,
        NexoBladeScanning,
        WaitScanAnimationComplete,
        ScanCompleted,
        DisplayUnlockedPower,
        DisplayBonusPower,
        PlainShield,
        Terminated
    }

    private const Vuforia.Image.PIXEL_FORMAT CAM_PIXEL_FORMAT = Vuforia.Image.PIXEL_FORMAT.GRAYSCALE;
    private const float QRCODE_DETECTION_INTERVAL = 0.5f;

    public static bool SHOW_DEBUG_CAMERA_FEED = false;
    public const int MAX_TRACKED_SHIELDS = 3;

    /// <summary>
    /// Occurs when game detected and validated new power.
    /// </summary>
    public event Action<PowerData> OnValidPowerDetected;

    public ParticleSystem m_IdleParticleSystem;

    public ShieldScannerVirtualWorldBackground m_Background;

    public float m_InitializationDelayInSecond = 0.5f;

    public float m_ShieldUploadInitializationDuration = 1.5f;

    // NOTE : in second
    public float m_PowerActivationDelay = 2.8f;

    public float m_FlourishActivationDelay = 0.7f;

    public float m_EndingIdleDuration = 3f;

    public RData m_SoundBank;

    public ShieldScanningCamera m_WorldCamera;

    public GameObject m_PoduimGlowEffect;

    public KeyCode m_ScanDetectedKey = KeyCode.Space;

    public bool m_DebugForceScan = false;

    public EPower m_DebugScannedPower = EPower.NEXO_BLADE;

    public EKnightType m_latestSelectedKnightDebug = EKnightType.None;

    public LocalizationID m_PowerShareError_CodeExpired_Title;

    public LocalizationID m_PowerShareError_CodeExpired_Desc;

    public LocalizationID m_PowerShareError_InvalidCode_Title;

    public LocalizationID m_PowerShareError_InvalidCode_Desc;

    public LocalizationID m_PowerShareError_TimeZoneError_Title;

    public LocalizationID m_PowerShareError_TimeZoneError_Desc;

    public LocalizationID m_InvalidCamera_Title;

    public LocalizationID m_InvalidCamera_Desc;

    public string m_PlainBorderID;

    public Color m_ColorShieldStart;

    private ShieldScannerUI mScannerUI;

    private List<ShieldTrackedData> mDetectedShields = new List<ShieldTrackedData>();

    private bool mScanDurationCompleted = false;

    private bool mPowerUploadCompleted = false;

    private bool mPowerAnimCompleted = false;

    private bool mEndingIdleCompleted = false;

    private bool m_IsSoundBankReady = false;

    private KnightVisualReference m_KnightVisualReference;

    private Dictionary<EPowerColor, FXScanDetected> mFxScanDetectedByPowerColor = new Dictionary<EPowerColor, FXScanDetected>();

    private PowerData m_CurrentScannedPower;

    private int m_CurrentScannedPowerLevel;

    private FXScanDetected mFxScanDetected;

    private bool m_EnableShieldScanDebugger;

    private RData m_PowerVO = null;

    private string m_DetectedQRCode = string.Empty;

    private float mQRCodeDetectionTimer;

    private bool m_ErrorPopupActive = false;

    private bool m_PopupClosed;

    private GameObject m_KnightGameObject;

    private Animator m_AnimationController;

    private Transform m_KnightShieldTransform;

    private float m_TrackingScanEnergyAtStart;

    private int m_TrackingSharedPowerLevel = -1;

    private ScannerState mCurrentSate;

    private Texture2D m_ShieldTexture;

    public Transform KnightShieldTransform
    {
        get { return m_KnightShieldTransform; }
    }

    void Start()
    {
        string deviceModel = SystemInfo.deviceModel;
        if (deviceModel.Contains(LENOVO_YOGA_2_DEVICE_NAME))
        {
            Screen.SetResolution(880, 720, true);
        }

        Screen.sleepTimeout = (int)SleepTimeout.NeverSleep;
        
        m_IdleParticleSystem.Stop();
        m_PopupClosed = false;

        StartCoroutine(Setup());

        m_TrackingScanEnergyAtStart = ProgressionManager.PowerProgressionManager.ScanEnergy;
    }

    IEnumerator Setup()
    {
        MonoSingleton<AudioManager>.Instance.LoadSoundBank(m_SoundBank, OnARSoundBankLoaded);

        Coroutine<UIScreen> screenLoader = MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.ShieldScanUI);
        yield return screenLoader.coroutine;

        mScannerUI = screenLoader.Value as ShieldScannerUI;
        mScannerUI.HideTargetFrame();

        EKnightType latestSelectedKnight = m_latestSelectedKnightDebug == EKnightType.None ? MonoSingleton<ProgressionManager>.Instance.GetLastFirstUsedKnight() : m_latestSelectedKnightDebug;
        RData knightVisual = EKnightMap.GetKnightData(latestSelectedKnight).m_VisualReference;

        Coroutine playerLoading = knightVisual.Load();
        yield return playerLoading;

        // Instantiate and enable Knight Game Object
        m_KnightGameObject = Instantiate(knightVisual.target) as GameObject;
        m_KnightGameObject.SetActive(false);

		yield return new WaitForSeconds(WAITING_SETTING_DURATION);

        FinalizeKnightSetup();
        knightVisual.Dispose();
        
        yield return StartCoroutine(PreloadAllScanDetectedFX());

		MonoSingleton<UnityScreenManagerGame>.Instance.HideTransition();

        yield return StartCoroutine(StartScanningSequence());
    }

    void FinalizeKnightSetup()
    {
        m_PoduimGlowEffect.SetActive(true);

        m_KnightGameObject.SetActive(true);

        m_KnightGameObject.transform.position = Vector3.zero;
        m_KnightGameObject.transform.LookAt(m_KnightGameObject.transform.position + Vector3.back, Vector3.up);

        m_KnightGameObject.ChangeParent(gameObject, true);
        
        m_KnightVisualReference = m_KnightGameObject.GetComponent<KnightVisualReference>();
        m_KnightGameObject.GetComponent<KnightVisualController>().InitVisualController(MonoSingleton<ProgressionManager>.Instance.GetLastFirstUsedKnight());

        m_AnimationController = m_KnightGameObject.GetComponent<Animator>();

        // Pointer Helpers
        m_KnightShieldTransform = m_KnightVisualReference.ShieldBone;

        // Disable Collider and Rigid Body
        m_KnightGameObject.GetComponent<CapsuleCollider>().enabled = false;
        m_KnightGameObject.GetComponent<Rigidbody>().useGravity = false;

        // HACK : to remove when anim event system is fully fonctional
        m_KnightGameObject.AddComponent<OnPowerActivatedHack>();
    }

    IEnumerator PreloadAllScanDetectedFX()
    {
        yield return StartCoroutine(PreloadAndStoreScanDetectedForPowerColor(EPowerColor.BLUE));

        yield return StartCoroutine(PreloadAndStoreScanDetectedForPowerColor(EPowerColor.GREEN));

        yield return StartCoroutine(PreloadAndStoreScanDetectedForPowerColor(EPowerColor.RED));

        yield return StartCoroutine(PreloadAndStoreScanDetectedForPowerColor(EPowerColor.WHITE));

        yield return StartCoroutine(PreloadAndStoreScanDetectedForPowerColor(EPowerColor.YELLOW));
    }

    IEnumerator PreloadAndStoreScanDetectedForPowerColor(EPowerColor aPowerColor)
    {
        PowerColorData powerColorData = EPowerColorMap.GetPowerColorData(aPowerColor);
        RData fxToLoad = powerColorData.m_FxScanDetected;
        if (!fxToLoad.IsLoaded)
        {
            yield return fxToLoad.Load();
        }

        FXScanDetected fxObject = Instantiate(fxToLoad.target as  GameObject).GetComponent<FXScanDetected>();
        mFxScanDetectedByPowerColor.Add(aPowerColor, fxObject);

        fxObject.StopAllParticleSystems();
        fxObject.gameObject.SetActive(false);

        fxToLoad.Dispose();
    }

    private void OnARSoundBankLoaded(RData aLoadedSoundBank)
    {
        m_IsSoundBankReady = true;
    }

    private IEnumerator StartScanningSequence()
    {
#if ENABLE_CRITTERCISM
        MonoSingleton<CrittercismManager>.Instance.BeginTransaction(MonoSingleton<CrittercismManager>.Instance.m_ScanPowerTransaction);
#endif

        yield return new WaitForSeconds(m_InitializationDelayInSecond);

        PlaySound(EShieldScanningSound.SHIELD_DOWNLOADING);

        EnterIntroAnimationState();
    }

    void Update()
    {
        if (mScannerUI != null)
        {
            mScannerUI.ClearDebugText();
            switch (mCurrentSate)
            {
                case ScannerState.IntroAnimation:
                    UpdateIntroAnimationState();
                    break;
                case ScannerState.ReadyToScan:
                    UpdateReadyToScanState();
                    break;
                case ScannerState.ShieldNotAvailable:
                    UpdateShieldNotAvailableState();
                    break;
                case ScannerState.Scanning:
                    UpdateScanningState();
                    break;
                case ScannerState.WaitingForScanResult:
                    UpdateWaitingForScanResultState();
                    break;
                case ScannerState.WaitScanAnimationComplete:
                    UpdateWaitScanAnimationComplete();
                    break;
                case ScannerState.ScanCompleted:
                    UpdateScanCompletedState();
                    break;
                case ScannerState.DisplayUnlockedPower:
                    UpdateDisplayUnlockedPowerdState();
                    break;
                case ScannerState.Terminated:
                    UpdateTerminatedState();
                    break;
            }
        }
    }

    void EnterIntroAnimationState()
    {
        mCurrentSate = ScannerState.IntroAnimation;

        m_AnimationController.SetTrigger("StartPower");

        m_WorldCamera.PlayIntroAnim();
        m_WorldCamera.OnAnimationCompleted += OnIntroCameraAnimationCompleted;

        // trigger particle in first one for 
        m_IdleParticleSystem.Simulate(-0.1f);
        m_IdleParticleSystem.Play();

        SetShieldColor();
    }

    private void SetShieldColor()
    {
        var lInstanceParticles = m_IdleParticleSystem.GetComponentsInChildren<ParticleSystem>();

        for (int i = 0; i < lInstanceParticles.Length; i++)
        {
            lInstanceParticles[i].startColor = m_ColorShieldStart;
        }
    }

    void OnIntroCameraAnimationCompleted()
    {
        m_WorldCamera.OnAnimationCompleted -= OnIntroCameraAnimationCompleted;

        m_Background.DisolveVirtualWorld();
        m_Background.OnDisolveAnimationCompleted += OnDeviceCameraCompletlyVisible;
    }

    void OnDeviceCameraCompletlyVisible()
    {
        m_Background.OnDisolveAnimationCompleted -= OnDeviceCameraCompletlyVisible;

        StartCoroutine(EnterReadyToScanState());
    }

    void UpdateIntroAnimationState()
    {
    }

    IEnumerator EnterReadyToScanState()
    {
        mCurrentSate = ScannerState.ReadyToScan;
        mScannerUI.ShowTargetFrame();
        mScannerUI.EnableScreenButtonBlocker();

        mScannerUI.ShowTitleText(I2.Loc.LocalizationManager.GetTermTranslation("ShieldScanUI/UseDevice"));

        if (mFxScanDetected != null)
        {
            GameObject.Destroy(mFxScanDetected.gameObject);
            mFxScanDetected = null;
        }

        yield return new WaitForSeconds(WAITING_SETTING_DURATION);

        yield return CameraDevice.Instance.SetFrameFormat(CAM_PIXEL_FORMAT, true);

        QRCodeHandler.StartCodeReader(OnQRCodeDetected);
    }

    void UpdateReadyToScanState()
    {
        if (ProgressionManager.PowerProgressionManager.IsPopupPoppedUp || MonoSingleton<VideoPlaybackManager>.Instance.IsPlaying || m_ErrorPopupActive)
        {
            return;
        }

        UpdateTrackingNearestShields();

        int len = mDetectedShields.Count;
        const int MAX = MAX_TRACKED_SHIELDS;
        for (int i = 0; i < len && i < MAX; i++)
        {
            ContourMarkerResult trackedShield = mDetectedShields[i].m_TrackedShield;
            ShieldTrackerFeedback markerInstance = mScannerUI.GetShieldTrackerFromTrackedShieldData(trackedShield);
            Vector2 targetFrameSize = mScannerUI.GetTargetFrameSize();

            float pixelDistance;
            bool isShieldValidated = false;

            if (markerInstance != null)
            {
                if (IsDetectedShieldInTargetPosition(markerInstance, out pixelDistance) && !isShieldValidated)
                {
#if ENABLE_CRITTERCISM
                MonoSingleton<CrittercismManager>.Instance.BeginTransaction(MonoSingleton<CrittercismManager>.Instance.m_ScanPowerTransaction);
#endif
                    // plain border
                    if (IsPlainShield(markerInstance))
                    {
#if ENABLE_CRITTERCISM
                    MonoSingleton<CrittercismManager>.Instance.LoggingBreadcrumbs(MonoSingleton<CrittercismManager>.Instance.m_ScanPowerTransaction + " Scan Plain Border Shield");
#endif

                        markerInstance.ClearTrackedShield();
                        EnterPlainShieldState();

#if ENABLE_CRITTERCISM
                    MonoSingleton<CrittercismManager>.Instance.FailTransaction(MonoSingleton<CrittercismManager>.Instance.m_ScanPowerTransaction);
#endif
                    }
                    else
                        isShieldValidated = ValidateIfPowerIsAvailable(markerInstance);
                }
                else if (pixelDistance < Mathf.Min(targetFrameSize.x / 2, targetFrameSize.y / 2))
                {
                    markerInstance.SetColor(mScannerUI.m_NearScanningShieldColor);
                }
                else
                {
                    markerInstance.SetColor(mScannerUI.m_TrackingShieldColor);
                }
            }
        }

        if (m_EnableShieldScanDebugger && Input.GetKeyDown(m_ScanDetectedKey))
        {
            if (Input.GetKeyDown(m_ScanDetectedKey))
            {
                m_CurrentScannedPower = PowerUtil.GetPowerData(m_DebugScannedPower);
                PowerProgression powerProgress = ProgressionManager.PowerProgressionManager.GetProgression(m_DebugScannedPower);
                if (powerProgress != null)
                {
                    m_CurrentScannedPowerLevel = powerProgress.StarCount;
                }
                else
                {
                    m_CurrentScannedPowerLevel = 0;
                }

                EnterWaitingForScanResultState();
            }
        }

        if (mQRCodeDetectionTimer <= 0)
        {
            mQRCodeDetectionTimer = QRCODE_DETECTION_INTERVAL;
            Vuforia.Image image = CameraDevice.Instance.GetCameraImage(CAM_PIXEL_FORMAT);
           
            if (image != null)
            {
                QRCodeHandler.UpdateCodeReaderSource(image.Pixels, image.Width, image.Height);
            }

            if (!string.IsNullOrEmpty(m_DetectedQRCode))
            {
                if (!m_ErrorPopupActive)
                {
                    PowerSharer.DecodeQRCode(m_DetectedQRCode, OnSharedPowerDetected, OnSharedPowerError);
                }

                m_DetectedQRCode = string.Empty;
            }
        }
        else
        {
            mQRCodeDetectionTimer -= Time.deltaTime;
        }

        if (!string.IsNullOrEmpty(m_DetectedQRCode))
        {
            if (!m_ErrorPopupActive)
            {
                PowerSharer.DecodeQRCode(m_DetectedQRCode, OnSharedPowerDetected, OnSharedPowerError);
            }

            m_DetectedQRCode = string.Empty;
        }
    }

    private bool IsPlainShield(ShieldTrackerFeedback aVisualTracker)
    {
        return aVisualTracker.GetTrackedShieldData().ContourMarker.MarkerID.ToString() == m_PlainBorderID;
    }

    private bool ValidateIfPowerIsAvailable(ShieldTrackerFeedback aVisualTracker)
    {
        uint currentMarkerID = aVisualTracker.GetTrackedShieldData().ContourMarker.MarkerID;

        m_CurrentScannedPower = PowerUtil.GetByShieldBorderID(currentMarkerID.ToString());
        m_CurrentScannedPowerLevel = 0;

        bool isPowerAvailble = m_CurrentScannedPower != null;
        if (isPowerAvailble)
        {

#if ENABLE_CRITTERCISM
            MonoSingleton<CrittercismManager>.Instance.LoggingBreadcrumbs(MonoSingleton<CrittercismManager>.Instance.m_ScanPowerTransaction + " Shield border id found");
#endif

            EnterWaitingForScanResultState();
        }
        else
        {

#if ENABLE_CRITTERCISM
            MonoSingleton<CrittercismManager>.Instance.LoggingBreadcrumbs(MonoSingleton<CrittercismManager>.Instance.m_ScanPowerTransaction + " Shield border id not found: " + currentMarkerID.ToString());
#endif

            EnterShieldNotAvailableState(aVisualTracker, currentMarkerID);
#if ENABLE_CRITTERCISM
        MonoSingleton<CrittercismManager>.Instance.FailTransaction(MonoSingleton<CrittercismManager>.Instance.m_ScanPowerTransaction);
#endif
        }

        aVisualTracker.ClearTrackedShield();

        return isPowerAvailble;
    }

    private void OnScanResult(bool aSuccess)
    {
        ProgressionManager.PowerProgressionManager.IsPopupPoppedUp = false;
        m_PopupClosed = true;

        if (aSuccess)
        {
            if (OnValidPowerDetected != null)
            {
                OnValidPowerDetected(m_CurrentScannedPower);
            }

            EnterScanningState();

#if ENABLE_CRITTERCISM
            MonoSingleton<CrittercismManager>.Instance.EndTransaction(MonoSingleton<CrittercismManager>.Instance.m_ScanPowerTransaction);
#endif
        }
        else
        {
            StartCoroutine(EnterReadyToScanState());

#if ENABLE_CRITTERCISM
            MonoSingleton<CrittercismManager>.Instance.FailTransaction(MonoSingleton<CrittercismManager>.Instance.m_ScanPowerTransaction);
#endif
        }
    }

    private void OnSharedPowerDetected(PowerData aData, int aPowerLevel)
    {
        m_CurrentScannedPower = aData;
        m_CurrentScannedPowerLevel = aPowerLevel;

        m_TrackingSharedPowerLevel = aPowerLevel;

        ProgressionManager.PowerProgressionManager.ScanPower(m_CurrentScannedPower.PowerID, m_CurrentScannedPowerLevel, OnScanResult, false);
        MonoSingleton<SaveManager>.Instance.SaveGameData();
    }

    private void OnSharedPowerError(EPowerSharerError aError)
    {
        switch (aError)
        {
            case EPowerSharerError.CodeExpired:
                MonoSingleton<PopupManagerGame>.Instance.ShowInfoPopup(m_PowerShareError_CodeExpired_Title.Text, m_PowerShareError_CodeExpired_Desc.Text, OnSharedPowerPopup);
                break;
            case EPowerSharerError.CodeNotSupported:
                MonoSingleton<PopupManagerGame>.Instance.ShowInfoPopup(m_PowerShareError_InvalidCode_Title.Text, m_PowerShareError_InvalidCode_Desc.Text, OnSharedPowerPopup);
                break;
            case EPowerSharerError.TimeZoneError:
                MonoSingleton<PopupManagerGame>.Instance.ShowInfoPopup(m_PowerShareError_TimeZoneError_Title.Text, m_PowerShareError_TimeZoneError_Desc.Text, OnSharedPowerPopup);
                break;
        }

        m_ErrorPopupActive = true;
    }

    private void OnSharedPowerPopup()
    {
        m_ErrorPopupActive = false;
    }

    void OnCameraPopupClicked()
    {
        m_ErrorPopupActive = false;
        MonoSingleton<UnityScreenManagerGame>.Instance.GoToPreviousScene();
        EndScreenAnalytic("ErrorPopup");
    }

    private void EnterWaitingForScanResultState()
    {
        mCurrentSate = ScannerState.WaitingForScanResult;
                
        ProgressionManager.PowerProgressionManager.ScanPower(m_CurrentScannedPower.PowerID, m_CurrentScannedPowerLevel, OnScanResult, false);
        MonoSingleton<SaveManager>.Instance.SaveGameData();
    }

    private void EnterShieldNotAvailableState(ShieldTrackerFeedback aVisualTracker, uint aInvalidShieldBorderId)
    {
        mCurrentSate = ScannerState.ShieldNotAvailable;
       
        mScannerUI.SetPower(m_CurrentScannedPower);
        
        PlaySound(EShieldScanningSound.SHIELD_LOST);

        aVisualTracker.SetColor(Color.red);

        StartCoroutine(WaitForShieldNotAvailableMessage(aVisualTracker));
    }

    private void EnterPlainShieldState()
    {
        mCurrentSate = ScannerState.PlainShield;

        PlaySound(EShieldScanningSound.SHIELD_LOST);

        System.Action lCallback = OnPlainShieldScanPopupDone;
        MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.PlainShieldScan, new object[] { lCallback });
    }

    private void OnPlainShieldScanPopupDone()
    {
        mCurrentSate = ScannerState.ReadyToScan;
    }

    void UpdateShieldNotAvailableState()
    {
    }

    IEnumerator WaitForShieldNotAvailableMessage(ShieldTrackerFeedback aVisualTracker)
    {
        yield return new WaitForSeconds(3.0f);

        mScannerUI.SetPower(null);

        mCurrentSate = ScannerState.ReadyToScan;
    }

    void EnterScanningState()
    {
        mCurrentSate = ScannerState.Scanning;
        mScanDurationCompleted = false;

        mScannerUI.ClearAllTrackedShields();
        mScannerUI.HideTitleText();
        mScannerUI.HideTargetFrame();
        mScannerUI.DisableScreenButtonBlocker();

        mScannerUI.SetBusy(true);

        m_Background.GetBackToVirtualWorld();
        m_Background.SetBackgroundColorFromPowerColor(m_CurrentScannedPower.PowerColor);

        StartCoroutine(LoadScanDetectedFXAndWaitForShieldToBeFilled());
        
        QRCodeHandler.StopCodeReader();
    }

    void EnterNexoBladeScanningState()
    {
        mCurrentSate = ScannerState.NexoBladeScanning;
    }

    IEnumerator LoadScanDetectedFXAndWaitForShieldToBeFilled()
    {
        // Asset Bundle Scope : Just Get Power Texture (shield) & Load PowerVO (if available)
        if( MonoSingleton<AssetBundleManager>.Instance.AssetBundleActive )
        {
            yield return StartCoroutine(MonoSingleton<AssetBundleManager>.Instance.OpenBundle(PowerUtil.GetPowerBundleVOKey(m_CurrentScannedPower)));
        }
        
        yield return StartCoroutine(LoadPowerVO(m_CurrentScannedPower));

        m_ShieldTexture = PowerUtil.GetPowerShieldTexture(m_CurrentScannedPower.PowerID);
        mFxScanDetected = mFxScanDetectedByPowerColor[m_CurrentScannedPower.PowerColor];
        mFxScanDetected.gameObject.SetActive(true);

        mFxScanDetected.Init(this, m_ShieldTexture);

        mFxScanDetected.transform.position = m_IdleParticleSystem.transform.parent.position;

        if (mCurrentSate == ScannerState.Scanning)
        {
            mScanDurationCompleted = true;
        }
    }

    IEnumerator LoadPowerVO(PowerData aPowerData)
    {
        RData soundBankRData = PowerUtil.GetPowerVOSoundBank(aPowerData);
        if (!RData.IsNullOrEmpty(soundBankRData) && !MonoSingleton<AudioManager>.Instance.IsSoundBankLoaded(soundBankRData))
        {
            m_PowerVO = soundBankRData;

            SoundBankInfo info = new SoundBankInfo(soundBankRData, SoundCategory.VO.ToString());
            yield return MonoSingleton<AudioManager>.Instance.LoadSoundBank(info);
        }
    }

    void UpdateScanningState()
    {
        if (mScanDurationCompleted)
        {
            EnterWaitScanAnimationState();
        }
    }

    void EnterWaitScanAnimationState()
    {
        mCurrentSate = ScannerState.WaitScanAnimationComplete;
        mScanDurationCompleted = false;

        mFxScanDetected.StartAllParticleSystems();

        m_WorldCamera.PlayShakingAnimation(mFxScanDetected.m_ScanningCompletedParticleSystem.startDelay);
        PlaySound(EShieldScanningSound.SHIELD_SCANNING);

        m_IdleParticleSystem.Stop();
        m_IdleParticleSystem.Clear();

        mScannerUI.ClearAllTrackedShields();

        StartCoroutine(PlayCameraScanAnimation());
    }

    void UpdateWaitScanAnimationComplete()
    {
        if (mScanDurationCompleted)
        {
            EnterScanCompletedState();
        }
    }

    IEnumerator PlayCameraScanAnimation()
    {
        ParticleSystem scanningParticleSystem = mFxScanDetected.m_ScanningCompletedParticleSystem;
        while (scanningParticleSystem.time == 0.0f)
        {
            yield return new WaitForEndOfFrame();
        }

        scanningParticleSystem = mFxScanDetected.m_PowerDownloadParticleSystem;
        while (scanningParticleSystem.time == 0.0f)
        {
            yield return new WaitForEndOfFrame();
        }

        m_WorldCamera.PlayEndingAnim();
        m_WorldCamera.OnAnimationCompleted += OnCameraDownAnimationCompleted;

        mScanDurationCompleted = true;

        PlaySound(EShieldScanningSound.SHIELD_RISING);

        m_AnimationController.SetTrigger("PowerDownload");

    }

    void OnCameraDownAnimationCompleted()
    {
        m_WorldCamera.OnAnimationCompleted -= OnCameraDownAnimationCompleted;

        StartCoroutine(WaitForEndingCameraAnimation());
    }

    IEnumerator WaitForEndingCameraAnimation()
    {
        m_WorldCamera.PlayImpactShakingAnimation(mFxScanDetected.m_ImpactRingParticleSystem.duration);
        yield return new WaitForSeconds(mFxScanDetected.m_ImpactRingParticleSystem.duration);

        m_WorldCamera.CompleteEndingAnimAfterShake();
    }

    void EnterScanCompletedState()
    {
        mCurrentSate = ScannerState.ScanCompleted;
        PowerProgression powerProgress = MonoSingleton<ProgressionManager>.Instance.PowerProgression.GetProgression(m_CurrentScannedPower.PowerID);
        if (!(m_CurrentScannedPower is BonusPowerData)
            && powerProgress.StarCount <= 0)
        {
            //New Power Unlocked!
            mScannerUI.ShowTitleText(I2.Loc.LocalizationManager.GetTermTranslation("ShieldScanUI/NewPowerUnlocked"));
        }


        ShowShield();
        
        StartCoroutine(WaitForImpactPacticleToComplete());
    }

    IEnumerator WaitForImpactPacticleToComplete()
    {
        ParticleSystem impactParticleSystem = mFxScanDetected.m_ShieldImpactParticleSystem;
        ParticleSystem ultimateParticleSystem = mFxScanDetected.m_UltimatePowerShapeParticleSystem;

        while (impactParticleSystem.time < ultimateParticleSystem.startDelay - impactParticleSystem.startDelay)
        {
            yield return new WaitForEndOfFrame();
        }

        mPowerUploadCompleted = true;
    }

    void UpdateScanCompletedState()
    {
        if (mPowerUploadCompleted)
        {
            EnterDisplayUnlockedPowerState();
        }
    }

    void EnterDisplayUnlockedPowerState()
    {
        mCurrentSate = ScannerState.DisplayUnlockedPower;

        mScannerUI.SetPower(m_CurrentScannedPower);
        mScannerUI.HideTitleText();
       
        mPowerAnimCompleted = false;
       
        // Flourish animation is triggered here just to have
        // different BackgroundColorConfig (World/Flourish)
        m_AnimationController.SetTrigger("Flourish");

        PlaySound(EShieldScanningSound.POWER_ACTIVATED);
        MonoSingleton<GameAudioManager>.Instance.PlayPowerCalloutSound(m_CurrentScannedPower.PowerID);
        
        mPowerAnimCompleted = true;
    }

    void ShowShield()
    {
        var lKnightVisualController = m_KnightVisualReference.GetComponent<KnightVisualController>();
        lKnightVisualController.ChangeShieldTexture(m_ShieldTexture);
    }
    
    IEnumerator WaitAndStartKnightFlourishAnim()
    {
        m_AnimationController.SetTrigger("Flourish");

        yield return new WaitForSeconds(m_FlourishActivationDelay);

        if (mCurrentSate == ScannerState.DisplayUnlockedPower)
        {
            mPowerAnimCompleted = true;
        }
    }

    void UpdateDisplayUnlockedPowerdState()
    {
        if (mPowerAnimCompleted)
        {
            EnterTerminatedState();
        }
    }

    void EnterTerminatedState()
    {
        mCurrentSate = ScannerState.Terminated;
        StartCoroutine(WaitForEndingIdleTimer());
    }

    IEnumerator WaitForEndingIdleTimer()
    {
        yield return new WaitForSeconds(m_EndingIdleDuration);

        if (mCurrentSate == ScannerState.Terminated)
        {
            mEndingIdleCompleted = true;
        }
    }

    void UpdateTerminatedState()
    {
        if (mEndingIdleCompleted)
        {
            if (m_CurrentScannedPower is BonusPowerData)
            {
                EnterDisplayBonusPowerState();
            }
            else
            {
                PowerSelectorManager.PowerUnlocked = m_CurrentScannedPower;
                PowerSelectorManager.PowerUnlockedFromScanning = true;
                ScreenInfo lScreenToGo = new ScreenInfo(EScreen.PowerCollectionScreen);
                MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.PowerCollection, true, lScreenToGo);
                EndScreenAnalytic("PowerScanCompleted");
                mEndingIdleCompleted = false;
            }
        }
    }

    void EnterDisplayBonusPowerState()
    {
        mCurrentSate = ScannerState.DisplayBonusPower;
        ((BonusPowerData)m_CurrentScannedPower).OnScannedBonusPower(OnBonusPowerActionComplete);
    }

    void OnBonusPowerActionComplete()
    {
        MonoSingleton<UnityScreenManagerGame>.Instance.GoToPreviousScene();
        EndScreenAnalytic("BonusPowerScanCompleted");
    }

    private void EndScreenAnalytic(string aEndCondition)
    {
    }

    // Private Methods


    private bool IsDetectedShieldInTargetPosition(ShieldTrackerFeedback aVisualTracker, out float aPixelDistance)
    {
        if (aVisualTracker)
        {
            Vector3 trackerPosition = aVisualTracker.GetPosition();
            Vector3 targetPosition = mScannerUI.GetTargetPosition();
            Vector2 trackerSizeDelta = aVisualTracker.GetSizeDelta();

            float distance = Vector3.Distance(trackerPosition, targetPosition);
            float pixelDistance = distance * trackerSizeDelta.x;

            if( mScannerUI.m_EnableDebugText )
            {
                mScannerUI.AddDebugText("Distance: " + pixelDistance);
            }

            aPixelDistance = pixelDistance;
            return pixelDistance < trackerSizeDelta.x / 12;
        }
        aPixelDistance = Mathf.Max(Screen.width, Screen.height);
        return false;
    }

    void OnQRCodeDetected(string aCodeText)
    {
        m_DetectedQRCode = aCodeText;
    }

    public bool OnShieldFound(ContourMarkerResult aShield)
    {
        if (mScannerUI != null && mCurrentSate <= ScannerState.ShieldNotAvailable)
        {
            float distanceToTarget = mScannerUI.GetDistanceFromScanningTarget(aShield);
            ShieldTrackedData trackedShieldData = new ShieldTrackedData(aShield, distanceToTarget);
            mDetectedShields.Add(trackedShieldData);

            if (mCurrentSate > ScannerState.IntroAnimation)
            {    
                UpdateTrackingNearestShields();
                mScannerUI.SetTargetWaitingForPositionning();
            }

            return true;
        }
        

        return false;
    }

    public void OnShieldLost(uint aShieldLostId)
    {
        ShieldTrackedData shieldLost = GetTrackedShieldDataById(aShieldLostId);
        mDetectedShields.Remove(shieldLost);

        if (mCurrentSate <= ScannerState.ShieldNotAvailable && mCurrentSate > ScannerState.IntroAnimation)
        {
            if (mDetectedShields.Count == 0)
            {
                if (mScannerUI != null)
                {
                    mScannerUI.ShowTargetFrame();
                }
            }
        }

        if (shieldLost != null)
        {
            ClearTrackedShield(shieldLost);
        }

        Debug.Log("Lost shield: aShieldLostId: " + aShieldLostId);
    }

    void BubbleSortDetectedShield()
    {
        ShieldTrackedData temp = null;
        int inf = mDetectedShields.Count;
        bool swapped = true;

        mScannerUI.AddDebugText("Shield detected: " + mDetectedShields.Count);

        while (inf > 0 && swapped )
        {
            swapped = false;
            for (int j = 0; j < inf - 1; j++)
            {
                if (mDetectedShields[j].m_DistanceToTarget > mDetectedShields[j + 1].m_DistanceToTarget)
                {
                    temp = mDetectedShields[j];
                    mDetectedShields[j] = mDetectedShields[j + 1];
                    mDetectedShields[j + 1] = temp;
                    break;
                }
            }
            inf--;
        }
    }

    void UpdateWaitingForScanResultState()
    {
        if (m_PopupClosed == true)
        {
            m_PopupClosed = false;
            StartCoroutine( EnterReadyToScanState());
        }
    }

    void UpdateTrackingNearestShields()
    {
        // update distance to target
        for (int i = 0; i < mDetectedShields.Count; i++)
        {
            mDetectedShields[i].m_DistanceToTarget = mScannerUI.GetDistanceFromScanningTarget(mDetectedShields[i].m_TrackedShield);
        }

        // order tracked shield by closer to target
        BubbleSortDetectedShield();

        ShieldTrackedData trackedShieldData = null;
        ContourMarkerResult cmR = null;
        ShieldTrackerFeedback trackerInstance = null;
        // update shields
        int len = mScannerUI.m_ShieldTrackerList.Count; 
        for (int i = 0; i < len; i++)
        {
            cmR = mScannerUI.m_ShieldTrackerList[i].GetTrackedShieldData();

            trackedShieldData = GetTrackedShieldDataByContourMarkerResult(cmR);
            if (trackedShieldData != null)
            {
                int queueIndex = mDetectedShields.IndexOf(trackedShieldData);

                if (queueIndex == -1 || queueIndex >= MAX_TRACKED_SHIELDS)
                {
                    ClearTrackedShield(trackedShieldData);
                }
            }
        }

        for (int i = 0; i < mDetectedShields.Count && i < MAX_TRACKED_SHIELDS; i++)
        {
            trackedShieldData = mDetectedShields[i];

            trackerInstance = mScannerUI.GetShieldTrackerFromTrackedShieldData(trackedShieldData.m_TrackedShield);
            if (trackerInstance == null)
            {
                trackerInstance = mScannerUI.GetNextShieldTracker();
                if (trackerInstance != null)
                {
                    trackerInstance.SetTrackedShield(trackedShieldData.m_TrackedShield);
                }
            }
        }
    }

    void ClearTrackedShield(ShieldTrackedData aTrackedShieldData)
    {
        ShieldTrackerFeedback trackerInstance = null;
        if (mCurrentSate <= ScannerState.ShieldNotAvailable && mCurrentSate > ScannerState.IntroAnimation)
        {
            if (mScannerUI != null && aTrackedShieldData.m_TrackedShield != null)
            {
                trackerInstance = mScannerUI.GetShieldTrackerFromTrackedShieldData(aTrackedShieldData.m_TrackedShield);
            }

            if (trackerInstance != null)
            {
                trackerInstance.enabled = false;
                trackerInstance.ClearTrackedShield();
            }

            if (mDetectedShields.Count == 0 && mScannerUI != null)
            {
                mScannerUI.ShowTargetFrame();
            }
        }
    }

    ShieldTrackedData GetTrackedShieldDataById(uint aShieldId)
    {
        ShieldTrackedData shieldTracked = null;
        foreach (ShieldTrackedData shield in mDetectedShields)
        {
            if (shield.m_TrackedShield.ContourMarker.MarkerID == aShieldId)
            {
                shieldTracked = shield;
                break;
            }
        }
        return shieldTracked;
    }

    ShieldTrackedData GetTrackedShieldDataByContourMarkerResult(ContourMarkerResult aShieldMarker)
    {
        ShieldTrackedData shieldTracked = null;
        foreach (ShieldTrackedData shield in mDetectedShields)
        {
            if (shield.m_TrackedShield == aShieldMarker)
            {
                shieldTracked = shield;
                break;
            }
        }
        return shieldTracked;
    }

    void PlaySound(string aSoundName)
    {
        if (m_IsSoundBankReady)
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(aSoundName, 1, 0);
        }
    }

    void OnDestroy()
    {
        Screen.sleepTimeout = (int)SleepTimeout.SystemSetting;
        
        if (MonoSingleton<AssetBundleManager>.IsInstantiated && MonoSingleton<AssetBundleManager>.Instance.AssetBundleActive && m_CurrentScannedPower != null)
        {
            PowerUtil.ClosePowerBundles(m_CurrentScannedPower);
        }

        // the following code prevent from loosing sound (unloading bank when we switch screen) and
        // a potential mem leak.
        if (MonoSingleton<AudioManager>.IsInstantiated)
        {
            MonoSingleton<AudioManager>.Instance.UnloadSoundBank(m_SoundBank);

            if (!RData.IsNullOrEmpty(m_PowerVO))
            {
                MonoSingleton<AudioManager>.Instance.UnloadSoundBank(m_PowerVO);
            }
        }

        QRCodeHandler.StopCodeReader();
    }

    void OnApplicationPause(bool aPauseStatus)
    {
        m_WorldCamera.enabled = !aPauseStatus;
    }

    void OnApplicationFocus(bool state)
    {
    }

    void OnErrorPopupClosed()
    {
        if (ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.NexoChargeLevel].m_Screen) != null)
        {
            MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.NexoChargeLevel);
        }

        if (ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.NexoChargePopup].m_Screen) != null)
        {
            MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.NexoChargePopup);
        }

        MonoSingleton<UnityScreenManagerGame>.Instance.GoToPreviousScene();
    }
}

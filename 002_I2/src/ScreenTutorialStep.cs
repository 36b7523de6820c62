/*
 * Tutorial step tied to a UI screen: it points a marker at the button tagged for this step and,
 * depending on flags, waits for a click or for the dialog before completing or playing sub-steps.
 * Init waits until the configured screen exists before running the base initialization. Begin
 * shows the dialog, starts the button setup now or after the dialog, and may register level and
 * screen listeners. Those listeners hide the marker while other screens are stacked over the step
 * and set it up again once they close or the same level reloads. ValidateCompletion is the shared
 * exit for click, dialog and display-completed paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;
using UnityEngine.UI;

public class ScreenTutorialStep : AbstractTutorialStep
{
    public TutorialStepScreenData m_ScreenInfo;
    /// <summary>
    /// With a dialog present, the button marker is set up only after the dialog ends instead of at
    /// Begin.
    /// </summary>
    public bool m_ShowButtonMarkerAtEndOfDialog;
    public float m_ShowButtonMarkerDelay;
    public bool m_ShowMarkerWihoutClickListener;
    /// <summary>
    /// Reset in Begin; guards OnTutorialButtonClick so a second click does nothing.
    /// </summary>
    public bool m_WasTutorialButtonClick;
    public EPower m_PowerToUnlock;

    protected UnityEngine.Events.UnityAction mTutorialButtonListener;
    protected ButtonIgloo mTutorialButton;
    /// <summary>
    /// Set by SetupSingleButton when a matching button was wired; DoSetupButtonTrigger uses it to
    /// stop searching.
    /// </summary>
    protected bool mTriggerButtonSet;

    string mCurrentLevel;
    /// <summary>
    /// True while screens opened over this step are tracked; set at registration and cleared after
    /// a load of a different level.
    /// </summary>
    bool mEnableScreenMonitoring;
    /// <summary>
    /// Screens opened over the step: the marker hides when the first one arrives and is set up
    /// again when the last is removed.
    /// </summary>
    List<UIScreen> mLoadedUIList = new List<UIScreen>();
    /// <summary>
    /// Set by each level load so the first screen loaded right after it is not counted as an
    /// overlay.
    /// </summary>
    bool mNewLevelLoadingDone;
    /// <summary>
    /// Set once marker setup ran, so ReenableMarker only restores a marker that was shown.
    /// </summary>
    bool mWasMarkerEnabled;

    /// <summary>
    /// When false, the step completes by itself: right after Begin without a dialog, or when the
    /// dialog ends.
    /// </summary>
    public bool m_WaitButtonClick = true;
    public bool m_ShowMarker = true;
    public bool m_DisableScreenAndLevelListeners = true;
    /// <summary>
    /// SplashScreen means no exception; any other value adds one screen that OnNewUILoaded ignores,
    /// like the confirm and pause screens.
    /// </summary>
    public EScreen m_DisableMarkerException = EScreen.SplashScreen;


    public override void Init()
    {

        mHasBegun = false;
        mIsCompleted = false;

        // With no screen info or with TutorialArrow, base.Init is not called from here.
        if (m_ScreenInfo != null && m_ScreenInfo.Screen != EScreen.TutorialArrow)
        {
            MonoSingleton<CoroutineManager>.Instance.StartCoroutine(WaitForScreen());
        }
    }

    public override void Dispose()
    {
        UnregisterListeners();
        base.Dispose();
    }

	IEnumerator WaitForScreen()
	{
        RDataAndLayer info = EScreenMap.Value[m_ScreenInfo.Screen];
		FrimaEngine.UIScreen screen = null;
		// Polls once per frame, logging each frame until the screen exists.
		screen = ScreenManager.Instance.GetScreen(info.m_Screen);
		while( screen == null )
		{
			Debug.Log("Tutorial step waiting for screen " + m_ScreenInfo.Screen);
		    screen = ScreenManager.Instance.GetScreen(info.m_Screen);
			yield return new WaitForEndOfFrame();
		}

        base.Init();
	}
    protected virtual IEnumerator SetupButtonTrigger()
    {
        // A zero or negative delay sets the button up in the same frame.
        if (m_ShowButtonMarkerDelay > 0)
        {
            yield return new WaitForSeconds(m_ShowButtonMarkerDelay);
        }

        DoSetupButtonTrigger();
    }

    protected virtual void DoSetupButtonTrigger()
    {
        if (m_ScreenInfo != null && m_ScreenInfo.Screen != EScreen.TutorialArrow)
        {
            // FindObjectsOfTypeAll also returns inactive objects; SetupSingleButton decides
            // whether an inactive one counts.
            UnityEngine.Object[] buttonList = Resources.FindObjectsOfTypeAll(typeof(TutorialStepButton));

            mTriggerButtonSet = false;
            foreach (TutorialStepButton triggerButton in buttonList)
            {
                SetupSingleButton(triggerButton.gameObject, triggerButton);

                // Stops at the first matching button, so one marker and one listener are set.
                if (mTriggerButtonSet)
                {
                    break;
                }
            }

            if (!mTriggerButtonSet)
            {
                Debug.LogWarning("Enable to find button for tutorial: " + TutorialStep.ToString());
            }
        }

        // Set even when no button was found, so a later reload or closed overlay retries the
        // setup.
        mWasMarkerEnabled = true;
    }

    protected virtual void SetupSingleButton(GameObject aButtonGameObject, TutorialStepButton aTutorialStepButton)
    {
        ButtonIgloo buttonComponent = aButtonGameObject.GetComponent<ButtonIgloo>();

        if (aTutorialStepButton != null && aTutorialStepButton.TutorialStep == TutorialStep)
        {
            // A power collection unlock button without its own camera borrows the first camera of
            // the power collection screen, which must be loaded.
            if (aTutorialStepButton.UICamera == null && aTutorialStepButton.TutorialStep == ETutorialStep.PowerCollectionUnlockPower)
            {
                FrimaEngine.UIScreen graphicsUI = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.PowerCollectionScreen].m_Screen);
                aTutorialStepButton.UICamera = graphicsUI.m_ScreenCameras[0];
            }

            // Skips only buttons that ask to be marked when active and are currently inactive.
            if ((aTutorialStepButton.m_ShowMarkerOnlyWhenActive && aTutorialStepButton.gameObject.activeSelf) || !aTutorialStepButton.m_ShowMarkerOnlyWhenActive)
            {
                SetupTutorialButton(buttonComponent, aTutorialStepButton);

                mTriggerButtonSet = true;
            }
        }

    }

    protected virtual void SetupTutorialButton(ButtonIgloo aButtonComponent, TutorialStepButton aTutorialButton)
    {
        // The marker points at Target if set, otherwise at the button's own transform.
        Transform markerTarget = aTutorialButton.Target != null ? aTutorialButton.Target : aTutorialButton.transform;

        if (m_ShowMarker)
        {
            MonoSingleton<TutorialManager>.Instance.ShowTutorialArrowAndTouchScreenMarker(markerTarget, aTutorialButton.UICamera, m_ScreenInfo.ButtonMarkerOrientation, m_ScreenInfo.ButtonMarkerPixelOffset);
        }

        // In marker-only mode no listener is added, so completion comes from
        // OnDialogDisplayCompleted instead of a click.
        if (!m_ShowMarkerWihoutClickListener)
        {
            mTutorialButtonListener = OnTutorialButtonClick;

            mTutorialButton = aButtonComponent;
            mTutorialButton.interactable = true;
            mTutorialButton.onClick.AddListener(mTutorialButtonListener);
        }
    }

    protected virtual void OnTutorialButtonClick()
    {
        if (!m_WasTutorialButtonClick)
        {
            m_WasTutorialButtonClick = true;

            // The listener is removed before validation so the button can't trigger this step
            // again.
            mTutorialButton.onClick.RemoveListener(mTutorialButtonListener);

            MonoSingleton<TutorialManager>.Instance.HideTutorialMarker();
            MonoSingleton<DialogManager>.Instance.HideDialog();
            ValidateCompletion();
        }
    }

    void SetUnlockedPower()
    {
        if (m_PowerToUnlock != EPower.NONE)
        {
            PowerSelectorManager.PowerUnlocked = PowerUtil.GetPowerData(m_PowerToUnlock);
        }
    }

    public override void Begin(bool aReset = false)
    {
        bool hasDialog = mDialogList != null && mDialogList.Count > 0;
        m_WasTutorialButtonClick = false;

        SetUnlockedPower();
        mWasMarkerEnabled = false;

        

        // On a reset with a dialog, the dialog is not shown again, but display-completed handling
        // still runs so marker-only steps still complete.
        if (hasDialog && !aReset)
        {
            ShowDialog();
        }
        else if (hasDialog)
        {
            OnDialogDisplayCompleted();
        }

        if (m_WaitButtonClick || m_ShowMarkerWihoutClickListener)
        {
            // With m_ShowButtonMarkerAtEndOfDialog and a dialog, setup waits for OnDialogCompleted
            // instead.
            if (!m_ShowButtonMarkerAtEndOfDialog || !hasDialog)
            {
                MonoSingleton<CoroutineManager>.Instance.StartCoroutine(SetupButtonTrigger());
            }
        }

        if (!m_DisableScreenAndLevelListeners)
        {
            RegisterListeners();
        }
        
		base.Begin(false);

		// Neither a dialog nor a click to wait for: the step completes, or plays sub-steps, at
		// once.
		if( !hasDialog && !m_WaitButtonClick )
		{
			ValidateCompletion();
		}
    }

    protected override void OnDoReset()
    {
        DisableTutorialVisual();
        
		UnregisterListeners();
        base.OnDoReset();
    }
    
    /// <summary>
    /// Used on reset and when an overlay opens; it removes the click listener but keeps
    /// mTutorialButton, so a later setup can add one again.
    /// </summary>
    protected void DisableTutorialVisual()
    {
        if (mTutorialButton != null && mTutorialButtonListener != null)
        {
            mTutorialButton.onClick.RemoveListener(mTutorialButtonListener);
        }

        MonoSingleton<TutorialManager>.Instance.HideTutorialMarker();
        MonoSingleton<DialogManager>.Instance.HideDialog();
    }

    protected override void OnDialogCompleted()
    {
        // Runs the delayed marker setup, with the same screen check that DoSetupButtonTrigger
        // applies.
        if (m_WaitButtonClick && m_ShowButtonMarkerAtEndOfDialog && m_ScreenInfo != null && m_ScreenInfo.Screen != EScreen.TutorialArrow)
        {
            MonoSingleton<CoroutineManager>.Instance.StartCoroutine(SetupButtonTrigger());
        }

        if (!m_WaitButtonClick)
        {
            ValidateCompletion();
        }
    }

    protected override void OnDialogDisplayCompleted()
    {
        if (m_ShowMarkerWihoutClickListener)
        {
            ValidateCompletion();
        }
    }

    protected void ValidateCompletion()
    {
        // Sub-steps take priority, so a step with sub-steps never calls Complete here;
        // mIsCompleted prevents a second Complete.
        if (SubStepList != null && SubStepList.Length > 0)
        {
            PlayNextSubStep();
        }
        else if (!mIsCompleted)
        {
            Complete();
        }
    }

    protected override void OnStepCompleted()
    {
        MonoSingleton<TutorialManager>.Instance.HideTutorialMarker();
        if (m_HideDialogOnStepCompleted)
        {
            MonoSingleton<DialogManager>.Instance.HideDialog();
        }

        if (!m_DisableScreenAndLevelListeners)
        {
            UnregisterListeners();
        }

        base.OnStepCompleted();
    }

    public override EScreen CurrentMonitoredScreen
    {
        get
        {
            // A running sub-step's screen takes precedence over this step's own screen.
            return mCurrentSubStep != null ? mCurrentSubStep.CurrentMonitoredScreen : m_ScreenInfo.Screen;
        }
    }

    void RegisterListeners()
    {
        MonoSingleton<UnityScreenManagerGame>.Instance.OnLevelLoadDone += OnNewLevelLoaded;
        ScreenManager.OnScreenLoaded += OnNewUILoaded;
        ScreenManager.OnScreenDestroyed += OnUIUnloaded;
        mEnableScreenMonitoring = true;
        // Recorded so OnNewLevelLoaded can tell a reload of the same level from a level change.
        mCurrentLevel = Application.loadedLevelName;
    }

    void UnregisterListeners()
    {
        MonoSingleton<UnityScreenManagerGame>.Instance.OnLevelLoadDone -= OnNewLevelLoaded;
        ScreenManager.OnScreenLoaded -= OnNewUILoaded;
        ScreenManager.OnScreenDestroyed -= OnUIUnloaded;
    }
    void OnNewLevelLoaded(int aLevelIndex)
    {
        // Example: registered on level A, reloading A restarts the marker after one second, while
        // loading B hides the marker and stops overlay tracking.
        bool sameLevel = Application.loadedLevelName == mCurrentLevel;

        // Overlay tracking starts empty after every level load.
        mLoadedUIList.Clear();

        if (sameLevel)
        {
            MonoSingleton<CoroutineManager>.Instance.StartCoroutine(WaitLevelInitializationCompleted());
        }
        else
        {
            MonoSingleton<TutorialManager>.Instance.HideTutorialMarker();
            SetUnlockedPower();
        }
        
        mEnableScreenMonitoring = sameLevel;
        mNewLevelLoadingDone = true;
    }

    IEnumerator WaitLevelInitializationCompleted()
    {
        yield return new WaitForSeconds(1f);

        ReenableMarker();
    }

    void ReenableMarker()
    {
        if (mWasMarkerEnabled)
        {
            MonoSingleton<CoroutineManager>.Instance.StartCoroutine(SetupButtonTrigger());
        }
    }

    protected virtual void OnNewUILoaded(RData aScreenData, UIScreen aScreen)
    {
        if(aScreen==null)
        {
            return;
        }
		// Confirmation and pause screens never count as overlays, so they leave the marker in
		// place.
		if( aScreenData == EScreenMap.Value[EScreen.MissionConfirm].m_Screen ||
			aScreenData == EScreenMap.Value[EScreen.MissionCompletedConfirm].m_Screen ||
			aScreenData == EScreenMap.Value[EScreen.TouchpointConfirm].m_Screen ||
            aScreenData == EScreenMap.Value[EScreen.PauseScreen].m_Screen
            )
		{
			return;
		}
        if (m_DisableMarkerException != EScreen.SplashScreen)
        {
            if (aScreenData == EScreenMap.Value[m_DisableMarkerException].m_Screen)
            {
                return;
            }
        }

        // The first screen after a level load only clears mNewLevelLoadingDone. Example: two
        // popups open, the marker hides on the first, and OnUIUnloaded restores it once both
        // close.
        if (mEnableScreenMonitoring && !mNewLevelLoadingDone)
        {
            mLoadedUIList.Add(aScreen);

            if (mLoadedUIList.Count == 1)
            {
                DisableTutorialVisual();
            }
        }

        mNewLevelLoadingDone = false;
    }

    void OnUIUnloaded(RData aScreenData, UIScreen aScreen)
    {
        if (mEnableScreenMonitoring)
        {
            int oldLoadedUiListCount = mLoadedUIList.Count;

            mLoadedUIList.Remove(aScreen);

            // Only going from some tracked screens to none restores the marker; removing an
            // untracked screen from an empty list does nothing.
            if (oldLoadedUiListCount > 0 && mLoadedUIList.Count == 0)
            {
                ReenableMarker();
            }
        }
    }
}

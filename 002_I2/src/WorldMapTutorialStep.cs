/*
 * Tutorial step on the world map that points the player at either the Fortrex or a mission marker.
 * It completes when the Fortrex move tutorial finishes or the mission's fight is activated. Init
 * waits until the world map level is loaded and ready, and until the camera follows the Fortrex,
 * before reporting initialization. Begin shows any dialog and the marker and registers level and
 * screen listeners. Those listeners hide the marker while other screens are open or another level
 * is loaded, and show it again once the screens close or the world map returns.
 */
using UnityEngine;

public class WorldMapTutorialStep : AbstractTutorialStep
{
    /// <summary>
    /// With None, LocateTrackedObject finds nothing and ShowMarker draws no arrow, but it still
    /// records the marker as enabled.
    /// </summary>
    public enum TrackedObjectType
    {
        None,
        Fortrex,
        Mission
    }
    
    /// <summary>
    /// Level index compared with the last loaded level to detect the world map.
    /// </summary>
    private const int WORLD_MAP_LEVEL_INDEX = 3;
    private const string FORTREX_OBJECT_NAME = "WorldMapFortrex";
    private const string CAMERA_OBJECT_NAME = "Main Camera";
    private const string MISSION_CUBE_GAME_OBJECT_TAG = "MissionWorldMapMarker";
    public TrackedObjectType MarkedObjectType;
    public FrimaEngine.RData MissionData;
    public bool WaitDialogCompletionBeforeShowingMarker;

    /// <summary>
    /// Screens opened on the world map since the last level load. The marker is hidden when the
    /// first one is added and reshown when the list empties.
    /// </summary>
    private System.Collections.Generic.List<FrimaEngine.UIScreen> mLoadedUIList = new System.Collections.Generic.List<FrimaEngine.UIScreen>();
    private GameObject mTrackedObject;
    private CombatCube mCombatCube;
    /// <summary>
    /// Set true in RegisterListeners, then follows whether the last loaded level is the world map.
    /// Screen events are ignored while it is false.
    /// </summary>
    private bool mEnableScreenMonitoring;
    /// <summary>
    /// Set by each level load and cleared by the next screen-loaded event, so the first screen
    /// loaded after a level change is not counted.
    /// </summary>
    private bool mNewLevelLoadingDone;
    /// <summary>
    /// Records whether the marker was shown, so a level reload or the closing of screens brings it
    /// back only if it was visible before.
    /// </summary>
    private bool mWasMarkerEnabled;

    public override void Init()
    {
        mNextSubStepIndex = -1;
        mTotalSubStep = SubStepList.Length;
        FrimaEngine.MonoSingleton<CoroutineManager>.Instance.StartCoroutine(WaitForWorldMapLevel());
    }

    public override void Dispose()
    {
        // Detaching handlers that were never attached does nothing, so Dispose can remove all of
        // them whatever state the step reached.
        UnregisterListeners();
        if(mCombatCube != null)
        {
            mCombatCube.OnFightActivated -= OnMissionBriefActivated;
        }

        WorldMapHUD worldMapHUD = FrimaEngine.ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.WorldMapHUD].m_Screen) as WorldMapHUD;
        if(worldMapHUD != null)
        {
            worldMapHUD.OnFortrexMoveTutorialCompleted -= OnFortexMoveTutorialCompleted;
        }

        base.Dispose();
    }

    private System.Collections.IEnumerator WaitForWorldMapLevel()
    {
        // Polls at each frame end until the world map is the last loaded level and the
        // WorldMapManager exists and reports that it is ready for the tutorial.
        while (FrimaEngine.MonoSingleton<UnityScreenManagerGame>.Instance.LastLevelLoadedIndex != WORLD_MAP_LEVEL_INDEX || 
               FrimaEngine.MonoSingleton<WorldMapManager>.Instance == null ||
               !FrimaEngine.MonoSingleton<WorldMapManager>.Instance.IsReadyForTutorial)
        {
            yield return new WaitForEndOfFrame();
        }

        // If no object matches, mCombatCube and mTrackedObject are left as they were.
        LocateTrackedObject();

        // If the main camera has a WorldCam, this also waits until it follows the Fortrex. Without
        // one, initialization completes right away.
        WorldCam worldCam = Camera.main.GetComponent<WorldCam>();
        if(worldCam)
        {
            while(!worldCam.IsFollowingFortrex())
            {
                yield return null;
            }
        }

        OnInitializationCompleted();
    }

    private void LocateTrackedObject()
    {
        switch(MarkedObjectType)
        {
            case TrackedObjectType.Fortrex:
                FindWorldMapFortrex();
                break;
            case TrackedObjectType.Mission:
                FindValidMissionCube();
                break;
        }
    }

    /// <summary>
    /// Takes the first CombatCube that is tagged as a mission marker and whose FightData is the
    /// MissionData resource's target. Untagged cubes are skipped even when their data matches.
    /// </summary>
    private void FindValidMissionCube()
    {
        CombatCube[] combatCubeList = FindObjectsOfType<CombatCube>();
        for (int i = 0; i < combatCubeList.Length; ++i)
        {
            if (combatCubeList[i].gameObject.tag != MISSION_CUBE_GAME_OBJECT_TAG)
            {
                continue;
            }

            if (combatCubeList[i].FightData == this.MissionData.target as MissionData)
            {
                mCombatCube = combatCubeList[i];
                mTrackedObject = combatCubeList[i].gameObject;
                break;
            }
        }
    }

    public override void Begin(bool aReset = false)
    {
        //The dialog appears only once:
        bool hasDialog = mDialogList != null && mDialogList.Count > 0;
        mWasMarkerEnabled = false;
        if (hasDialog && !aReset)
        {
            ShowDialog();
        }

        // With WaitDialogCompletionBeforeShowingMarker set and a dialog present, the marker is
        // deferred to OnDialogCompleted. Otherwise it is shown at once.
        if(!WaitDialogCompletionBeforeShowingMarker || !hasDialog)
        {
            ShowMarker();
        }

        RegisterListeners();

        base.Begin(false);
    }

    private void ShowMarker()
    {
        //Arrow
        if(MarkedObjectType == TrackedObjectType.Fortrex)
        {
            ShowFortrexMoveTutorialButton();
        }
        else if(MarkedObjectType == TrackedObjectType.Mission)
        {
            // The mission arrow is tracked through the camera found by its object name, and it
            // needs both mTrackedObject and mCombatCube from FindValidMissionCube.
            Camera sceneCam = GameObject.Find(CAMERA_OBJECT_NAME).GetComponent<Camera>();
            FrimaEngine.MonoSingleton<TutorialManager>.Instance.ShowTutorialArrow(mTrackedObject.transform, sceneCam, TutorialArrowScreen.ArrowOrientation.Down, 40f);
            // Removing the handler before adding it keeps it attached once when ShowMarker runs
            // again after a reload or after screens close.
            mCombatCube.OnFightActivated -= OnMissionBriefActivated;
            mCombatCube.OnFightActivated += OnMissionBriefActivated;
        }

        mWasMarkerEnabled = true;
    }

    private void FindWorldMapFortrex()
    {
        mTrackedObject = GameObject.Find(FORTREX_OBJECT_NAME);
    }

    private void ShowFortrexMoveTutorialButton()
    {
        WorldMapHUD worldMapHUD = FrimaEngine.ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.WorldMapHUD].m_Screen) as WorldMapHUD;
        // The arrow and touch marker use the HUD's first screen camera, since the button lives in
        // that UI and not in the world.
        FrimaEngine.MonoSingleton<TutorialManager>.Instance.ShowTutorialArrowAndTouchScreenMarker(worldMapHUD.FortrexMoveTutorialButton.transform, worldMapHUD.m_ScreenCameras[0], TutorialArrowScreen.ArrowOrientation.Down, 0f);
        worldMapHUD.ShowFortrexMoveTutorialButton();
        worldMapHUD.OnFortrexMoveTutorialCompleted -= OnFortexMoveTutorialCompleted;
        worldMapHUD.OnFortrexMoveTutorialCompleted += OnFortexMoveTutorialCompleted;
        PositionMoveFortrexButton(worldMapHUD.FortrexMoveTutorialButton.transform as RectTransform, worldMapHUD.m_ScreenCameras[0]);
    }

    /// <summary>
    /// Projects the Fortrex's world position to a screen point with the main camera. It then maps
    /// that point back to a world point on the button's rect plane as seen by the HUD camera, so
    /// the button lands over the Fortrex on screen.
    /// </summary>
    private void PositionMoveFortrexButton(RectTransform aButtonTransform, Camera aScreenCamera)
    {
        Vector2 marker = RectTransformUtility.WorldToScreenPoint(Camera.main, mTrackedObject.transform.position);
        Vector3 newPos;
        RectTransformUtility.ScreenPointToWorldPointInRectangle(aButtonTransform.transform as RectTransform, marker, aScreenCamera, out newPos);
        aButtonTransform.transform.position = newPos;
    }

    /// <summary>
    /// The handler detaches itself first, so a later fight activation cannot complete the step
    /// again.
    /// </summary>
    private void OnMissionBriefActivated()
    {
        if(mCombatCube != null)
        {
            mCombatCube.OnFightActivated -= OnMissionBriefActivated;
        }

        Complete();
    }

    protected override void OnDialogCompleted()
    {
        if (WaitDialogCompletionBeforeShowingMarker)
        {
            ShowMarker();
        }
    }

    protected override void OnDialogDisplayCompleted()
    {
        
    }

    /// <summary>
    /// Drops the tracked objects, hides the marker and stops level and screen monitoring before the
    /// base completion runs.
    /// </summary>
    protected override void OnStepCompleted()
    {
        mCombatCube = null;
        mTrackedObject = null;

        FrimaEngine.MonoSingleton<TutorialManager>.Instance.HideTutorialMarker();
        UnregisterListeners();

        base.OnStepCompleted();
    }

    private void OnFortexMoveTutorialCompleted()
    {
        WorldMapHUD worldMapHUD = FrimaEngine.ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.WorldMapHUD].m_Screen) as WorldMapHUD;
        worldMapHUD.OnFortrexMoveTutorialCompleted -= OnFortexMoveTutorialCompleted;
        Complete();

        // The Fortrex is forced to move only after two frame ends, on the shared coroutine runner,
        // because this step has just completed.
        FrimaEngine.MonoSingleton<CoroutineManager>.Instance.StartCoroutine(DelayForceFortrexMovement());
    }

    private System.Collections.IEnumerator DelayForceFortrexMovement()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        FrimaEngine.MonoSingleton<WorldMapManager>.Instance.m_Fortrex.ForceMovementOnNextUpdate();
    }

    /// <summary>
    /// Delegates to the current sub-step and returns null when none is active.
    /// </summary>
    public override MissionData GetCurrentMissionData()
    {
        MissionData result = null;
        if (mCurrentSubStep != null)
        {
            result = mCurrentSubStep.GetCurrentMissionData();
        }

        return result;
    }

    #region Screen monitoring
    private void RegisterListeners()
    {
        FrimaEngine.MonoSingleton<UnityScreenManagerGame>.Instance.OnLevelLoadDone += OnNewLevelLoaded;
        FrimaEngine.ScreenManager.OnScreenLoaded += OnNewUILoaded;
        FrimaEngine.ScreenManager.OnScreenDestroyed += OnUIUnloaded;
        mEnableScreenMonitoring = true;
    }

    private void UnregisterListeners()
    {
        FrimaEngine.MonoSingleton<UnityScreenManagerGame>.Instance.OnLevelLoadDone -= OnNewLevelLoaded;
        FrimaEngine.ScreenManager.OnScreenLoaded -= OnNewUILoaded;
        FrimaEngine.ScreenManager.OnScreenDestroyed -= OnUIUnloaded;
    }

    private void OnNewLevelLoaded(int aLevelIndex)
    {
        // Any level load clears the list of open screens. Leaving the world map hides the marker
        // and turns monitoring off, while returning to it waits one second and then looks up the
        // objects again.
        bool isWorldMapLevelActivated = aLevelIndex == WORLD_MAP_LEVEL_INDEX;
        mLoadedUIList.Clear();
        if(isWorldMapLevelActivated)
        {
            FrimaEngine.MonoSingleton<CoroutineManager>.Instance.StartCoroutine(WaitWorldMapInitializationCompleted());
        }
        else
        {
            FrimaEngine.MonoSingleton<TutorialManager>.Instance.HideTutorialMarker();
        }

        mEnableScreenMonitoring = isWorldMapLevelActivated;
        mNewLevelLoadingDone = true;
    }

    private System.Collections.IEnumerator WaitWorldMapInitializationCompleted()
    {
        yield return new WaitForSeconds(1.0f);
        ReenableMarker();
    }

    private void ReenableMarker()
    {
        // The tracked object is searched for again because the reloaded level holds new instances.
        LocateTrackedObject();
        if (mWasMarkerEnabled)
        {
            ShowMarker();
        }
    }

    private void OnNewUILoaded(FrimaEngine.RData aScreenData, FrimaEngine.UIScreen aScreen)
    {
        // Mission confirm, mission completed confirm and touchpoint confirm screens never hide the
        // marker and are not counted as open screens.
        bool isNotificationScreen = aScreenData == EScreenMap.Value[EScreen.MissionConfirm].m_Screen ||
                                    aScreenData == EScreenMap.Value[EScreen.MissionCompletedConfirm].m_Screen ||
                                    aScreenData == EScreenMap.Value[EScreen.TouchpointConfirm].m_Screen;

        if(isNotificationScreen)
        {
            return;
        }

        // Example: a level load sets mNewLevelLoadingDone, so the next counted screen is skipped
        // and the flag is cleared. The screen after that is added, and as the first in the list it
        // hides the marker.
        if(mEnableScreenMonitoring && !mNewLevelLoadingDone)
        {
            mLoadedUIList.Add(aScreen);
            if(mLoadedUIList.Count == 1)
            {
                FrimaEngine.MonoSingleton<TutorialManager>.Instance.HideTutorialMarker();
            }
        }
        mNewLevelLoadingDone = false;
    }

    private void OnUIUnloaded(FrimaEngine.RData aScreenData, FrimaEngine.UIScreen aScreen)
    {
        if(mEnableScreenMonitoring)
        {
            // The count is taken before Remove, so closing an untracked screen, or closing one
            // while the list is already empty, does not reshow the marker. Only the removal that
            // empties the list does.
            int currentElementCounter = mLoadedUIList.Count;
            mLoadedUIList.Remove(aScreen);
            if(currentElementCounter != 0 && mLoadedUIList.Count == 0)
            {
                ReenableMarker();
            }
        }
    }

    #endregion
}

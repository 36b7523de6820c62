/*
 * Runs a battle tutorial: it loads the mission data, starts combat, and plays the configured
 * substeps one at a time once the arena's intro animation ends. For each substep it subscribes to
 * the combat and spawn events that match the substep's start and end triggers. Those handlers call
 * Begin or Complete on the substep. When a substep completes, every trigger listener is removed
 * and the next substep is prepared. After the last substep, or on a combat win that no substep
 * listens for, it waits for the win result screen. It finishes when the player continues,
 * optionally loading another level first.
 */
using System.Collections;
using FrimaEngine;

public class BattleTutorialStep : AbstractTutorialStep
{
    /// <summary>
    /// Mission asset; LoadBattleData loads it if needed, Complete disposes it.
    /// </summary>
    public RData TutorialMissionData;
    /// <summary>
    /// EmptyScene means no level change: Complete then calls OnStepCompleted directly instead of
    /// ending combat into this scene.
    /// </summary>
    public EScene LevelToLoadUponCompletion;
    protected CombatTransitionManager mCombatTransitionManager;
    protected MissionData mMissionData;

    /// <summary>
    /// Same object as mCurrentSubStep, typed as a battle substep; null between substeps and after
    /// the combat-win teardown.
    /// </summary>
    protected BattleTutorialSubStep mCurrentCombatSubStep;
    /// <summary>
    /// Highest wave index reported by OnWaveCompletedCounter, kept across substeps; -1 means no
    /// wave has finished yet.
    /// </summary>
    protected int mLastWaveIndexCompleted = -1;
    protected CombatResultScreenWin mResultScreen;

    public override void Init()
    {
        // -1 so the first PlayNextSubStep increments to index 0.
        mNextSubStepIndex = -1;
        mTotalSubStep = SubStepList.Length;
        mCombatTransitionManager = MonoSingleton<CombatTransitionManager>.Instance;
        // Loading is asynchronous; initialization is only reported at the end of LoadBattleData,
        // or after all substeps are preloaded.
        CoroutineManager.Instance.StartCoroutine(LoadBattleData());
    }

    public override void Dispose()
    {
        ScreenManager.OnLevelChanged -= OnBattleArenaLoaded;
        MonoSingleton<CombatManager>.Instance.OnIntroAnimCompleted -= OnBattleIntroAnimCompleted;
        ClearTriggerListener();
        base.Dispose();
    }

    private IEnumerator LoadBattleData()
    {
        if (!TutorialMissionData.IsLoaded)
        {
            yield return TutorialMissionData.Load();
        }
        // The cast gives null if the loaded asset is not a MissionData; that null is then passed
        // to BeginCombat.
        mMissionData = TutorialMissionData.target as MissionData;

        // When preloading, the preload routine takes over; otherwise initialization is reported
        // right away and each substep loads on demand in LoadCurrentSubStep.
        if (PreloadAllSubsteps)
        {
            CoroutineManager.Instance.StartCoroutine(LoadAllTutorialSubStep());
        }
        else
        {
            OnInitializationCompleted();
        }
    }

    public override void Begin(bool aReset = false)
    {
        // Always passes false to the base, whatever aReset is.
        base.Begin(false);
        mCombatTransitionManager.BeginCombat(mMissionData);
        // The combat transition changes scenes; OnBattleArenaLoaded waits for the arena scene to
        // wire up the combat listeners.
        ScreenManager.OnLevelChanged += OnBattleArenaLoaded;
    }

    public void Restart()
    {
        // Rewinds to before the first substep, so after the arena reloads its intro animation
        // starts again at substep 0.
        mNextSubStepIndex = -1;
        mLastWaveIndexCompleted = -1;
        ClearTriggerListener();
        MonoSingleton<EnemySpawnManager>.Instance.OnWaveCompleted -= OnWaveCompletedCounter;
        if (mCurrentCombatSubStep != null)
        {
            mCurrentCombatSubStep.OnTutorialStepCompleted -= OnSubStepCompleted;
        }
        MonoSingleton<CombatTransitionManager>.Instance.RestartCombat();
        // RestartCombat reloads the arena, so the level-change hook is needed again;
        // OnBattleArenaLoaded removed it the first time.
        ScreenManager.OnLevelChanged += OnBattleArenaLoaded;
    }

    private void OnBattleArenaLoaded(string aLevelName)
    {
        // Level changes to the empty scene are ignored; the handler stays subscribed until a real
        // level, the arena, loads.
        if (aLevelName != EScene.EmptyScene.ToString())
        {
            ScreenManager.OnLevelChanged -= OnBattleArenaLoaded;

            MonoSingleton<CombatManager>.Instance.OnIntroAnimCompleted += OnBattleIntroAnimCompleted;
            MonoSingleton<EnemySpawnManager>.Instance.OnWaveCompleted += OnWaveCompletedCounter;
            // Catch-all for a combat win; PrepareNextSubStep and the trigger setup remove it
            // whenever a substep itself reacts to the win.
            MonoSingleton<CombatManager>.Instance.OnCombatWin += OnHandleCompleteCombatCheat;
        }
    }

    private void OnBattleIntroAnimCompleted()
    {
        MonoSingleton<CombatManager>.Instance.OnIntroAnimCompleted -= OnBattleIntroAnimCompleted;
        // The first substep starts only after the battle intro animation, so tutorial dialogs
        // never overlap it.
        PlayNextSubStep();
    }

    public override void PlayNextSubStep()
    {
        ClearLastSubStep();
        // With 3 substeps, indices 0, 1 and 2 are played; at index 2 the test 2 < 2 fails and the
        // result screen follows.
        if (mNextSubStepIndex < mTotalSubStep - 1)
        {
            mNextSubStepIndex++;
            mCurrentSubStepData = SubStepList[mNextSubStepIndex];
            if (PreloadAllSubsteps)
            {
                PrepareNextSubStep();
            }
            else
            {
                CoroutineManager.Instance.StartCoroutine(LoadCurrentSubStep());
            }
        }
        else
        {
            CoroutineManager.Instance.StartCoroutine(WaitForResultScreen());
        }
    }

    protected override void ClearLastSubStep()
    {
        if (mCurrentCombatSubStep != null)
        {
            mCurrentCombatSubStep.Dispose();
            mCurrentCombatSubStep = null;
        }

        base.ClearLastSubStep();
    }

    protected override IEnumerator LoadCurrentSubStep()
    {
        if (!mCurrentSubStepData.IsLoaded)
        {
            yield return mCurrentSubStepData.Load();
        }

        PrepareNextSubStep();
    }

    protected void PrepareNextSubStep()
    {
        // Needs mCurrentSubStepData to be loaded; the cast gives null if the asset is not a
        // BattleTutorialSubStep.
        mCurrentCombatSubStep = mCurrentSubStepData.target as BattleTutorialSubStep;
        mCurrentSubStep = mCurrentCombatSubStep;
        Debug.Log("TUTORIAL::currentTutorialSubStep : " + mCurrentSubStep.GetCurrentSubStep().ToString());

        mCurrentCombatSubStep.OnTutorialStepCompleted += OnSubStepCompleted;
        // Removing before adding keeps a single subscription even though OnBattleArenaLoaded and
        // earlier substeps may have added it already.
        MonoSingleton<CombatManager>.Instance.OnCombatWin -= OnHandleCompleteCombatCheat;
        MonoSingleton<CombatManager>.Instance.OnCombatWin += OnHandleCompleteCombatCheat;
        // End listeners go first because SetupStartTrigger may call Begin immediately, and a
        // substep that completes at once would otherwise find no end listener.
        SetupEndTrigger();
        SetupStartTrigger();

        // Handles a wave that finished before this substep was ready: with waves 0 and 1 done
        // (mLastWaveIndexCompleted = 1) and m_WaveIndex = 1, Begin runs now instead of waiting for
        // a wave event.
        if (mCurrentCombatSubStep.m_StartTriggerType == BattleTutorialSubStep.StartTrigger.EnemyWaveCompleted
            && mLastWaveIndexCompleted >= mCurrentCombatSubStep.m_WaveIndex)
        {
            mCurrentCombatSubStep.Begin();
        }
    }

    private void SetupStartTrigger()
    {
        // Init runs on every substep before any start handler can call Begin.
        mCurrentCombatSubStep.Init();

        switch (mCurrentCombatSubStep.m_StartTriggerType)
        {
            // The intro animation has already played when substeps start, so this trigger begins
            // the substep right away.
            case BattleTutorialSubStep.StartTrigger.OnknightReadyForBattle:
                mCurrentCombatSubStep.Begin();
                break;

            case BattleTutorialSubStep.StartTrigger.EnemyWaveSpawn:
                MonoSingleton<EnemySpawnManager>.Instance.OnWaveSpawnBegin += OnWaveBegin;
                break;

            case BattleTutorialSubStep.StartTrigger.EnemyWaveCompleted:
                MonoSingleton<EnemySpawnManager>.Instance.OnWaveCompleted += OnWaveCompleted;
                break;

            // Chest-opened steps take over the combat-win event, so the catch-all handler is
            // removed; OnCombatWin only begins or completes if the substep's triggers say so.
            case BattleTutorialSubStep.StartTrigger.ChestOpened:
                MonoSingleton<CombatManager>.Instance.OnCombatWin += OnCombatWin;
                MonoSingleton<CombatManager>.Instance.OnCombatWin -= OnHandleCompleteCombatCheat;
                MonoSingleton<EnemySpawnManager>.Instance.OnChestOpened += OnChestOpened;
                break;

            case BattleTutorialSubStep.StartTrigger.CombatWin:
                MonoSingleton<CombatManager>.Instance.OnCombatWin += OnCombatWin;
                MonoSingleton<CombatManager>.Instance.OnCombatWin -= OnHandleCompleteCombatCheat;
                break;

            case BattleTutorialSubStep.StartTrigger.ReachNewBattleZone:
                MonoSingleton<EnemySpawnManager>.Instance.ReachNewBattleZone += OnReachBattleZone;
                break;

            case BattleTutorialSubStep.StartTrigger.OnFigthDoneOnTile:
                MonoSingleton<EnemySpawnManager>.Instance.OnFightDone += OnFigthDoneOnTile;
                break;

            // A chest may already be on the field before this substep is ready; LastChestSpawned
            // lets it start without waiting for the next spawn event.
            case BattleTutorialSubStep.StartTrigger.ChestSpawned:
                if (MonoSingleton<EnemySpawnManager>.Instance.LastChestSpawned != null)
                {
                    OnChestSpawn();
                }
                else
                {
                    MonoSingleton<EnemySpawnManager>.Instance.OnChestSpawn += OnChestSpawn;
                }
                break;
        }
    }

    private void SetupEndTrigger()
    {
        switch (mCurrentCombatSubStep.m_CompleteOnEvent)
        {
            case BattleTutorialSubStep.EndTrigger.EnemyWaveCompleted:
                MonoSingleton<EnemySpawnManager>.Instance.OnWaveCompleted += OnWaveCompleted;
                break;

            case BattleTutorialSubStep.EndTrigger.CombatWin:
                // When the start trigger is also CombatWin, SetupStartTrigger adds the handler, so
                // skipping it here avoids a double subscription.
                if (mCurrentCombatSubStep.m_StartTriggerType != BattleTutorialSubStep.StartTrigger.CombatWin)
                {
                    MonoSingleton<CombatManager>.Instance.OnCombatWin += OnCombatWin;
                }
                // The substep owns the combat win, so the catch-all must not also jump to the
                // result screen.
                MonoSingleton<CombatManager>.Instance.OnCombatWin -= OnHandleCompleteCombatCheat;
                break;

            case BattleTutorialSubStep.EndTrigger.ReachNewBattleZone:
                // Same rule as CombatWin: only one OnReachBattleZone subscription when start and
                // end triggers are both ReachNewBattleZone.
                if (mCurrentCombatSubStep.m_StartTriggerType != BattleTutorialSubStep.StartTrigger.ReachNewBattleZone)
                {
                    MonoSingleton<EnemySpawnManager>.Instance.ReachNewBattleZone += OnReachBattleZone;
                }
                break;

            case BattleTutorialSubStep.EndTrigger.OnBattleEventCompleted:
                MonoSingleton<CombatManager>.Instance.OnBattleEventDone += OnBattleEventDone;
                break;

            case BattleTutorialSubStep.EndTrigger.ChestOpened:
                MonoSingleton<EnemySpawnManager>.Instance.OnChestOpened += OnChestOpened;
                break;
        }
    }

    /// <summary>
    /// Removes every trigger handler except OnChestSpawn and OnBattleEventDone, which only
    /// OnHandleCompleteCombatCheat removes; removing a handler that isn't subscribed does nothing.
    /// </summary>
    private void ClearTriggerListener()
    {
        MonoSingleton<CombatManager>.Instance.OnIntroAnimCompleted -= OnKnightReadyForBattle;
        MonoSingleton<EnemySpawnManager>.Instance.OnWaveSpawnBegin -= OnWaveBegin;
        MonoSingleton<EnemySpawnManager>.Instance.OnWaveCompleted -= OnWaveCompleted;
        MonoSingleton<CombatManager>.Instance.OnCombatWin -= OnCombatWin;
        // OnWaveCompleted can be added twice, once by each trigger setup, so a second removal
        // clears both.
        MonoSingleton<EnemySpawnManager>.Instance.OnWaveCompleted -= OnWaveCompleted;
        MonoSingleton<EnemySpawnManager>.Instance.OnChestOpened -= OnChestOpened;
        MonoSingleton<EnemySpawnManager>.Instance.ReachNewBattleZone -= OnReachBattleZone;
        MonoSingleton<EnemySpawnManager>.Instance.OnFightDone -= OnFigthDoneOnTile;
        MonoSingleton<CombatManager>.Instance.OnCombatWin -= OnHandleCompleteCombatCheat;
    }

    private void OnKnightReadyForBattle()
    {
        MonoSingleton<CombatManager>.Instance.OnIntroAnimCompleted -= OnKnightReadyForBattle;
        mCurrentCombatSubStep.Begin();
    }

    private void OnWaveBegin(EWaveType aWaveType, int aWaveIndex)
    {
        // Only the wave whose index matches m_WaveIndex starts the substep, and only once.
        if (mCurrentCombatSubStep != null
            && aWaveIndex == mCurrentCombatSubStep.m_WaveIndex
            && !mCurrentCombatSubStep.HasBegun)
        {
            MonoSingleton<EnemySpawnManager>.Instance.OnWaveSpawnBegin -= OnWaveBegin;
            mCurrentCombatSubStep.Begin();
        }
    }

    private void OnWaveCompletedCounter(EWaveType aWaveType, int aWaveIndex)
    {
        // Stores the latest index, not the maximum; PrepareNextSubStep compares it with
        // m_WaveIndex.
        mLastWaveIndexCompleted = aWaveIndex;
    }

    private void OnWaveCompleted(EWaveType aWaveType, int aWaveIndex)
    {
        // With an EnemyWaveCompleted end trigger, the next completed wave of any index completes
        // the substep; m_WaveIndex is checked only in the start branch.
        if (mCurrentCombatSubStep != null && mCurrentCombatSubStep.m_CompleteOnEvent == BattleTutorialSubStep.EndTrigger.EnemyWaveCompleted)
        {
            MonoSingleton<EnemySpawnManager>.Instance.OnWaveCompleted -= OnWaveCompleted;
            mCurrentCombatSubStep.Complete();
        }
        else if (mCurrentCombatSubStep != null
            && aWaveIndex == mCurrentCombatSubStep.m_WaveIndex
            && !mCurrentCombatSubStep.HasBegun)
        {
            MonoSingleton<EnemySpawnManager>.Instance.OnWaveCompleted -= OnWaveCompleted;
            mCurrentCombatSubStep.Begin();
        }
    }

    private void OnChestOpened(int aTileIndex)
    {
        // Chests opened on other tiles are ignored; one event can both begin and complete the
        // substep.
        if (aTileIndex == mCurrentCombatSubStep.m_ChestTileIndex)
        {
            if (mCurrentCombatSubStep.m_StartTriggerType == BattleTutorialSubStep.StartTrigger.ChestOpened)
            {
                MonoSingleton<EnemySpawnManager>.Instance.OnChestOpened -= OnChestOpened;
                mCurrentCombatSubStep.Begin();
            }

            if (mCurrentCombatSubStep.m_CompleteOnEvent == BattleTutorialSubStep.EndTrigger.ChestOpened)
            {
                MonoSingleton<EnemySpawnManager>.Instance.OnChestOpened -= OnChestOpened;
                // mCurrentSubStep refers to the same object as mCurrentCombatSubStep.
                mCurrentSubStep.Complete();
            }
        }
    }

    private void OnCombatWin()
    {
        // Unsubscribes first; the removal again in the completion branch then has nothing left to
        // remove.
        MonoSingleton<CombatManager>.Instance.OnCombatWin -= OnCombatWin;
        if (mCurrentCombatSubStep.m_StartTriggerType == BattleTutorialSubStep.StartTrigger.CombatWin)
        {
            mCurrentCombatSubStep.Begin();
        }

        if (mCurrentCombatSubStep.m_CompleteOnEvent == BattleTutorialSubStep.EndTrigger.CombatWin)
        {
            MonoSingleton<CombatManager>.Instance.OnCombatWin -= OnCombatWin;
            mCurrentCombatSubStep.Complete();
        }
    }

    /// <summary>
    /// Runs when combat is won while no substep listens for the win: it goes straight to the result
    /// screen and tears down the current substep without completing it.
    /// </summary>
    private void OnHandleCompleteCombatCheat()
    {
        MonoSingleton<CombatManager>.Instance.OnCombatWin -= OnHandleCompleteCombatCheat;

        CoroutineManager.Instance.StartCoroutine(WaitForResultScreen());

        // Null between substeps, for example after the last one, so there is nothing to tear down.
        if(mCurrentCombatSubStep != null)
        {
            ClearTriggerListener();
            MonoSingleton<EnemySpawnManager>.Instance.OnChestSpawn -= OnChestSpawn;
            MonoSingleton<CombatManager>.Instance.OnBattleEventDone -= OnBattleEventDone;
            mCurrentCombatSubStep.OnTutorialStepCompleted -= OnSubStepCompleted;
            mCurrentCombatSubStep.Dispose();
            mCurrentCombatSubStep = null;
        }
    }

    private void OnReachBattleZone(int aBattleZoneIndex)
    {
        // The zone index must match m_BattleZoneTileIndex for both beginning and completing.
        if (mCurrentCombatSubStep.m_StartTriggerType == BattleTutorialSubStep.StartTrigger.ReachNewBattleZone && aBattleZoneIndex == mCurrentCombatSubStep.m_BattleZoneTileIndex)
        {
            mCurrentCombatSubStep.Begin();
            MonoSingleton<EnemySpawnManager>.Instance.ReachNewBattleZone -= OnReachBattleZone;
        }

        if (mCurrentCombatSubStep.m_CompleteOnEvent == BattleTutorialSubStep.EndTrigger.ReachNewBattleZone && aBattleZoneIndex == mCurrentCombatSubStep.m_BattleZoneTileIndex)
        {
            mCurrentCombatSubStep.Complete();
            MonoSingleton<EnemySpawnManager>.Instance.ReachNewBattleZone -= OnReachBattleZone;
        }
    }

    private void OnFigthDoneOnTile()
    {
        if (mCurrentCombatSubStep.m_StartTriggerType == BattleTutorialSubStep.StartTrigger.OnFigthDoneOnTile)
        {
            MonoSingleton<EnemySpawnManager>.Instance.OnFightDone -= OnFigthDoneOnTile;
            mCurrentCombatSubStep.Begin();
        }
    }

    private void OnChestSpawn()
    {
        if (mCurrentCombatSubStep.m_StartTriggerType == BattleTutorialSubStep.StartTrigger.ChestSpawned)
        {
            // Resumes combat before Begin, which may pause it again through m_PauseBattle.
            MonoSingleton<CombatManager>.Instance.ResumeBattle();
            MonoSingleton<EnemySpawnManager>.Instance.OnChestSpawn -= OnChestSpawn;
            mCurrentCombatSubStep.Begin();
        }
    }

    private void OnBattleEventDone()
    {
        MonoSingleton<CombatManager>.Instance.OnBattleEventDone -= OnBattleEventDone;
        if (mCurrentCombatSubStep.m_CompleteOnEvent == BattleTutorialSubStep.EndTrigger.OnBattleEventCompleted)
        {
            mCurrentCombatSubStep.Complete();
        }
    }

    /// <summary>
    /// Left empty, so the end of a dialog triggers nothing at this level; progress comes through
    /// OnSubStepCompleted.
    /// </summary>
    protected override void OnDialogCompleted()
    {
    }

    /// <summary>
    /// Disposes the substep asset and removes all trigger listeners before moving on, so handlers
    /// never fire for a substep that has already finished.
    /// </summary>
    protected override void OnSubStepCompleted()
    {
        mCurrentCombatSubStep.OnTutorialStepCompleted -= OnSubStepCompleted;
        mCurrentSubStepData.Dispose();
        mCurrentCombatSubStep = null;
        mCurrentSubStep = null;
        ClearTriggerListener();
        PlayNextSubStep();
    }

    /// <summary>
    /// Asks the combat manager to show the win screen, then polls once per frame until its asset is
    /// loaded before subscribing to Continue.
    /// </summary>
    private IEnumerator WaitForResultScreen()
    {
        RData winScreenData = EScreenMap.Value[EScreen.CombatResultScreenWin].m_Screen;
        MonoSingleton<CombatManager>.Instance.ShowWinScreen();

        while (!winScreenData.IsLoaded)
        {
            yield return new UnityEngine.WaitForEndOfFrame();
        }

        // The screen is looked up by its loaded data; the cast gives null if it is not a
        // CombatResultScreenWin.
        mResultScreen = ScreenManager.Instance.GetScreen(winScreenData) as CombatResultScreenWin;
        mResultScreen.OnContinue += OnResultScreenContinue;
    }

    private void OnResultScreenContinue()
    {
        mResultScreen.OnContinue -= OnResultScreenContinue;
        Complete();
    }

    /// <summary>
    /// Reached from the result screen's Continue; disposes the mission asset before any level
    /// transition.
    /// </summary>
    public override void Complete()
    {
        Debug.Log("Completing tutorial step " + GetCurrentSubStep().ToString());
        TutorialMissionData.Dispose();
        if (LevelToLoadUponCompletion != EScene.EmptyScene)
        {
            // Subscribes before EndCombat so the handler is in place whenever the load finishes.
            MonoSingleton<UnityScreenManagerGame>.Instance.OnLevelLoadDone += OnEndCombatLevelTransitionDone;
            MonoSingleton<CombatTransitionManager>.Instance.EndCombat(LevelToLoadUponCompletion, true, null, true);
        }
        else
        {
            OnStepCompleted();
        }

        // The wave counter is unhooked here because it lives across substeps.
        MonoSingleton<EnemySpawnManager>.Instance.OnWaveCompleted -= OnWaveCompletedCounter;
    }

    public void OnEndCombatLevelTransitionDone(int aLevelId)
    {
        MonoSingleton<UnityScreenManagerGame>.Instance.OnLevelLoadDone -= OnEndCombatLevelTransitionDone;
        OnStepCompleted();
    }

    public override MissionData GetCurrentMissionData()
    {
        return mMissionData;
    }

    /// <summary>
    /// Undoes all wiring, releases every substep asset whether loaded or not, and rewinds both
    /// indices before the base reset.
    /// </summary>
    public override void Reset()
    {
        ClearTriggerListener();
        MonoSingleton<EnemySpawnManager>.Instance.OnWaveCompleted -= OnWaveCompletedCounter;
        mLastWaveIndexCompleted = -1;
        if (mCurrentCombatSubStep != null)
        {
            mCurrentCombatSubStep.OnTutorialStepCompleted -= OnSubStepCompleted;
        }

        foreach (RData dataToDispose in SubStepList)
        {
            dataToDispose.Dispose();
        }

        mCurrentCombatSubStep = null;
        mCurrentSubStep = null;
        mNextSubStepIndex = -1;
        MonoSingleton<TutorialManager>.Instance.HideTutorialMarker();
        base.Reset();
    }
}

/*
 * Tutorial step that moves the game to LevelToLoad and then runs its own sub-steps, with an
 * optional dialog first. Init reports completion at once, or, when
 * WaitForPreviousLoadingToComplete is set, it hooks the level-load event and waits. After that
 * next load it waits for the WaitForScreenToBeReady screen and half a second, then reports
 * initialization done. Begin plays the first sub-step directly when the world map is already
 * loaded and wanted; otherwise it subscribes OnLevelLoaded and starts the matching transition.
 * OnLevelLoaded then shows the dialog or plays the next sub-step, and the end of the dialog also
 * plays the next sub-step.
 */
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;
using UnityEngine.UI;

public class ChangeLevelTutorialStep : AbstractTutorialStep
{
    /// <summary>
    /// Compared with Application.loadedLevelName, so it must match the world map scene name
    /// exactly.
    /// </summary>
    const string WORLD_MAP_LEVEL = "WorldMap";
    
    public EScene LevelToLoad;
    public bool WaitForPreviousLoadingToComplete;
    public bool IsFromSplashScreen;
    public EScreen UiToBlock;
    public EScreen WaitForScreenToBeReady = EScreen.TutorialArrow;
	public bool m_NavigationCanBack = true;
	
	public override void Init()
    {
        // Resets sub-step progress so the step can be initialized again; the count comes from
        // SubStepList, which must be non-null here.
        mNextSubStepIndex = -1;
        mTotalSubStep = SubStepList.Length;

        if (WaitForPreviousLoadingToComplete)
        {
            MonoSingleton<UnityScreenManagerGame>.Instance.OnLevelLoadDone += OnWaitForPreviousLevelLoadDone;
        }
        else
        {
            OnInitializationCompleted();
        }
    }

    public override void Dispose()
    {
        // Both handlers are removed because either may still be subscribed if the step is disposed
        // before a load finished.
        MonoSingleton<UnityScreenManagerGame>.Instance.OnLevelLoadDone -= OnWaitForPreviousLevelLoadDone;
        MonoSingleton<UnityScreenManagerGame>.Instance.OnLevelLoadDone -= OnLevelLoaded;
		
        base.Dispose();
    }

    void OnWaitForPreviousLevelLoadDone(int aLevelId)
    {
        // Unsubscribes first, so only the first load after Init starts the wait.
        MonoSingleton<UnityScreenManagerGame>.Instance.OnLevelLoadDone -= OnWaitForPreviousLevelLoadDone;

        MonoSingleton<CoroutineManager>.Instance.StartCoroutine(WaitForUIToBeReady());
    }

    IEnumerator WaitForUIToBeReady()
    {
        // TutorialArrow means there is no screen to wait on. The loop runs until the screen is
        // returned, so it waits for that screen to be shown. Then it pauses half a second.
        if (WaitForScreenToBeReady != EScreen.TutorialArrow)
        {
            RDataAndLayer info = EScreenMap.Value[WaitForScreenToBeReady];
            FrimaEngine.UIScreen screen = ScreenManager.Instance.GetScreen(info.m_Screen);
            while (screen == null)
            {
                yield return new WaitForEndOfFrame();
                screen = ScreenManager.Instance.GetScreen(info.m_Screen);
            }
        }

        yield return new WaitForSeconds(0.5f);

        OnInitializationCompleted();
    }

    public override void Begin(bool aReset = false)
    {
        string level = Application.loadedLevelName;
        Debug.Log(level);
        // Already on the world map and asked for it: no load starts, so no OnLevelLoaded call will
        // come, and the sub-steps begin right away without the dialog.
        if (level == WORLD_MAP_LEVEL && LevelToLoad == EScene.WorldMap)
        {
            base.Begin(false);
            PlayNextSubStep();
        }
        else
        {
            ScreenInfo screenInfo = null;
            // Subscribed before any transition starts, so the load-done event can't be missed.
            MonoSingleton<UnityScreenManagerGame>.Instance.OnLevelLoadDone += OnLevelLoaded;

            // Only these two targets open a specific screen after loading; every other target
            // passes null screen info.
            if (LevelToLoad == EScene.PowerCollection)
            {
                screenInfo = new ScreenInfo(EScreen.PowerCollectionScreen, null);
            }
            else if (LevelToLoad == EScene.MainMenu)
            {
                screenInfo = new ScreenInfo(EScreen.MainMenu, null);
            }

            // From these fight scenes the combat transition performs the level change instead of a
            // direct ChangeLevel.
            if (level == "AvaloniaFight" ||
                level == "AvaloniaFight_2" ||
                level == "ForestFight")
            {
                MonoSingleton<CombatTransitionManager>.Instance.EndCombat(LevelToLoad, true, null, true);
            }
            else if (IsFromSplashScreen)
            {
                MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(LevelToLoad, true, null, false, IsFromSplashScreen, true);
            }
            else if (LevelToLoad != EScene.WorldMap || (LevelToLoad == EScene.WorldMap && Application.loadedLevelName != WORLD_MAP_LEVEL))
            {
                MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(LevelToLoad, true, screenInfo, m_NavigationCanBack, false, true);
            }
            else if (LevelToLoad == EScene.WorldMap && Application.loadedLevelName == WORLD_MAP_LEVEL)
            {
                OnLevelLoaded(-1);
            }

            base.Begin(false);
        }
    }

    void OnLevelLoaded(int aLevelID)
    {
        // Unsubscribes so later level loads don't replay this step's dialog or sub-steps.
        MonoSingleton<UnityScreenManagerGame>.Instance.OnLevelLoadDone -= OnLevelLoaded;

        if (mDialogList != null && mDialogList.Count > 0)
        {
            ShowDialog();
        }
        else
        {
            PlayNextSubStep();
        }
    }

    protected override void OnDialogCompleted()
    {
        PlayNextSubStep();
    }
}

/*
 * Drives entering and leaving a combat level, and owns the resources loaded for one fight.
 * BeginCombat shows a loading transition and waits for the LoadingTransitionScreen to finish
 * animating in. It then changes to the mission's scene and hands the mission to a CombatLoader
 * once a non-empty level reports loaded. RData registered through AddRDataToUnload and sound banks
 * loaded here are tracked in two lists, and UnloadFight disposes both when a fight is restarted or
 * ended. Each event handler unsubscribes itself on its first accepted call, so every BeginCombat
 * or EndCombat adds a fresh one-shot subscription.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using FrimaEngine;


public class CombatTransitionManager : MonoSingleton<CombatTransitionManager>
{
    /// <summary>
    /// Filled only through AddRDataToUnload; UnloadFight disposes each entry and then empties the
    /// list.
    /// </summary>
    private System.Collections.Generic.List<FrimaEngine.RData> mLoadedRData = new System.Collections.Generic.List<FrimaEngine.RData>();
    /// <summary>
    /// Holds only banks this manager loaded itself. Banks AudioManager already had are never added,
    /// so UnloadFight leaves those loaded.
    /// </summary>
    private System.Collections.Generic.List<FrimaEngine.RData> mSoundBankLoaded = new System.Collections.Generic.List<FrimaEngine.RData>();

    /// <summary>
    /// Kept after UnloadFight, which is what lets RestartCombat begin the same mission again and
    /// CurrentMissionData still return it.
    /// </summary>
    private MissionData mCurrentCombat;
    public System.Action OnUnloadFight;
    public FrimaEngine.RData CombatSFXSoundBank;

    public bool IsInCombatLevel
    {
        get { return m_IsInCombatLevel; }
    }
    private bool m_IsInCombatLevel;

    private CombatLoader mLoader = new CombatLoader();

    protected override void Init()
    {
    }

    public void AddRDataToUnload(RData aRData)
    {
        mLoadedRData.Add(aRData);
    }

    public void BeginCombat(MissionData aCombatData)
    {
        mCurrentCombat = aCombatData;
        FrimaEngine.ScreenManager.OnScreenAnimationInDone += OnLoadingScreenInDone;
        MonoSingleton<LoadingTransitionManager>.Instance.ShowTransitionWithLoadingTips();
    }

    private void OnLoadingScreenInDone(RData aRData, UIScreen aUIScreen)
    {
        if (aUIScreen is LoadingTransitionScreen)
        {
            // Unsubscribing here makes the handler fire once. Screens other than the loading
            // transition are ignored and leave it subscribed.
            FrimaEngine.ScreenManager.OnScreenAnimationInDone -= OnLoadingScreenInDone;
            FrimaEngine.ScreenManager.OnLevelChanged += OnBattleArenaLoaded;
			MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(mCurrentCombat.m_Scene, false);
		}
    }

    private void OnBattleArenaLoaded(string aLevelName)
    {
        // A level change to EmptyScene is skipped and the handler stays subscribed until another
        // level name arrives. Only then is the fight loaded and the combat flag set.
        if (aLevelName != EScene.EmptyScene.ToString())
        {
            FrimaEngine.ScreenManager.OnLevelChanged -= OnBattleArenaLoaded;
            mLoader.Load(this, mCurrentCombat);
            m_IsInCombatLevel = true;
        }
    }

    public void RestartCombat()
    {
        // Unloads first so the previous fight's bundles, pools and sound banks are released before
        // the same mission data goes through BeginCombat again.
        UnloadFight();
        BeginCombat(mCurrentCombat);
    }

    public void EndCombat(EScene aLevelToLoad = EScene.WorldMap, bool aUseTransition = true, ScreenInfo aOpenedScreenInfo = null, bool aCanBack = true)
    {
        // Subscribed before the level change. OnInDone reacts to whichever screen next finishes
        // animating in, with no type check, and starts the world-map music whatever aLevelToLoad
        // is.
        FrimaEngine.ScreenManager.OnScreenAnimationInDone += OnInDone;
        MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(aLevelToLoad, aUseTransition, aOpenedScreenInfo, aCanBack, false, true);
        UnloadFight();
        m_IsInCombatLevel = false;
    }

    public void EndCombatWithoutTransition()
    {
        // No level change is requested here, so the world-map music starts only when some screen
        // is next brought in.
        FrimaEngine.ScreenManager.OnScreenAnimationInDone += OnInDone;
        UnloadFight();
        m_IsInCombatLevel = false;
    }

    public IEnumerator LoadSoundBank(System.Collections.Generic.List<FrimaEngine.RData> aSoundBankListToLoad, string aCategory)
    {
        foreach (FrimaEngine.RData soundBankRData in aSoundBankListToLoad)
        {
            // Each bank's coroutine is awaited before the next starts, so banks load one after
            // another in list order.
            yield return StartCoroutine(LoadSoundBank(soundBankRData, aCategory));
        }
    }

    public IEnumerator LoadSoundBank(FrimaEngine.RData aSoundBankToLoad, string aCategory)
    {
        // A null or empty RData is logged with its category and ends the coroutine without loading
        // anything.
        if (FrimaEngine.RData.IsNullOrEmpty(aSoundBankToLoad))
        {
            Debug.LogError("CombatTransitionManager::LoadSoundBank. aSoundBankToLoad is null. aCategory: " + aCategory);
            yield break;
        }
        if (!FrimaEngine.MonoSingleton<FrimaEngine.AudioManager>.Instance.IsSoundBankLoaded(aSoundBankToLoad))
        {
            yield return aSoundBankToLoad.Load();
            // Tracked right after its RData loads, then registered with AudioManager under
            // aCategory.
            mSoundBankLoaded.Add(aSoundBankToLoad);
            yield return FrimaEngine.MonoSingleton<FrimaEngine.AudioManager>.Instance.LoadSoundBank(new FrimaEngine.SoundBankInfo(aSoundBankToLoad, aCategory), null);
        }
    }

    public void UnloadSoundBank(System.Collections.Generic.List<FrimaEngine.RData> aSoundBankListToUnLoad)
    {
        for (int i = 0; i < aSoundBankListToUnLoad.Count; i++)
        {
            UnloadSoundBank(aSoundBankListToUnLoad[i]);
        }
    }

    public void UnloadSoundBank(FrimaEngine.RData aSoundBankToUnload)
    {
        // Removes only the first matching entry and leaves the list unchanged when the bank is not
        // tracked. Unlike UnloadFight, the RData is not disposed here.
        mSoundBankLoaded.Remove(aSoundBankToUnload);
        FrimaEngine.MonoSingleton<FrimaEngine.AudioManager>.Instance.UnloadSoundBank(aSoundBankToUnload);
    }

    private void UnloadFight()
    {
        // Listeners run first, before any combat system is torn down.
        if (OnUnloadFight != null)
        {
            OnUnloadFight();
        }
        if (MonoSingleton<AssetBundleManager>.Instance.AssetBundleActive)
        {
            System.Collections.ObjectModel.ReadOnlyCollection<EPower> equippedPowers = FrimaEngine.MonoSingleton<InventoryManager>.Instance.GetEquippedPowers();
            // Runs only when asset bundles are active. EPower.NONE slots are skipped, and every
            // other equipped power has its bundles closed.
            for (int i = equippedPowers.Count - 1; i >= 0; i--)
            {
                if (equippedPowers[i] == EPower.NONE)
                {
                    continue;
                }
                PowerData current = PowerUtil.GetPowerData(equippedPowers[i]);
                PowerUtil.ClosePowerBundles(current);
            }
        }

        //Need hide display (enemy HP, gameplay pad, etc)
        FrimaEngine.MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.GameplayClickablePanel);
        MonoSingleton<ProgressionManager>.Instance.OpenChestCount = 0;
        FrimaEngine.MonoSingleton<EnemySpawnManager>.Instance.UnloadFight();

        for (int i = 0; i < mLoadedRData.Count; i++)
        {
            mLoadedRData[i].Dispose();
        }
        mLoadedRData.Clear();

        FrimaEngine.MonoSingleton<CombatManager>.Instance.UnloadFight();
        FrimaEngine.MonoSingleton<FXManager>.Instance.RemoveAllPowerPools();
        FrimaEngine.MonoSingleton<FXManager>.Instance.RemoveAllCombatSpecificPools();
        FrimaEngine.MonoSingleton<FXManager>.Instance.RemoveAllGenericCombatPools();
        for (int i = 0; i < mSoundBankLoaded.Count; i++)
        {
            // Each tracked bank is unloaded from AudioManager and its RData disposed. The list is
            // cleared afterwards, so the next fight starts with none tracked.
            FrimaEngine.MonoSingleton<FrimaEngine.AudioManager>.Instance.UnloadSoundBank(mSoundBankLoaded[i]);
            mSoundBankLoaded[i].Dispose();
        }
        mSoundBankLoaded.Clear();
    }

    private void OnInDone(FrimaEngine.RData aData, FrimaEngine.UIScreen aScreen)
    {
        FrimaEngine.ScreenManager.OnScreenAnimationInDone -= OnInDone;
        MonoSingleton<GameAudioManager>.Instance.Play2DMusic(EMusic.InWorldMap.ToString());
    }

    public MissionData CurrentMissionData
    {
        get { return mCurrentCombat; }
    }

}

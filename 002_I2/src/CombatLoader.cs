using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using FrimaEngine;


public class CombatLoader
{
    MissionData mMissionData;

    CombatTransitionManager m_CombatTransitionManager;

    List<EPower> mPowersToBeLoaded;

    private Coroutine StartCoroutine(IEnumerator aRoutine)
    {
        return CoroutineManager.Instance.StartCoroutine(aRoutine);
    }

    public void Load(CombatTransitionManager aCombatTransitionManager, MissionData aBattleData)
    {
        MonoSingleton<EnemySpawnManager>.Instance.PrepareForScene();
        MonoSingleton<CombatManager>.Instance.PrepareForScene();
        DebugDisplayManager.Instance[EDebugDisplaySection
            .CombatInfo]
            .AddLine("Current map: " + aBattleData.m_Scene.ToString(), -1, EDebugDisplayColor.Default);
        m_CombatTransitionManager = aCombatTransitionManager;
        mMissionData = aBattleData;
        mPowersToBeLoaded = new List<EPower>();
        StartCoroutine(StartLoading());
    }
    
    IEnumerator StartLoading()
    {
        yield return Resources.UnloadUnusedAssets();
        yield return StartCoroutine(LoadCombatSFX());
        
        LoadFightData();
        yield return StartCoroutine(LoadKnights());
        yield return StartCoroutine(LoadEnemies());
        yield return StartCoroutine(LoadPowers());
        yield return StartCoroutine(LoadPools());
        yield return StartCoroutine(LoadLevel());
        yield return StartCoroutine(LoadUI());

        MonoSingleton<CombatManager>.Instance.LoadingCompleted();
        if (MonoSingleton<FrameRateProfiler>.IsInstantiated)
        {
            MonoSingleton<FrameRateProfiler>.Instance.SampledData.ResetSampledData();
        }
    }

    IEnumerator LoadUI()
    {
        Coroutine<UIScreen> combatIntroLoad = MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.CombatIntro, null);
        yield return combatIntroLoad.coroutine;
        combatIntroLoad.Value.gameObject.SetActive(false);

        Coroutine<UIScreen> combatHudLoad = MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.CombatHUD, null);
        yield return combatHudLoad.coroutine;
        combatHudLoad.Value.gameObject.SetActive(false);

        if (MonoSingleton<ProgressionManager>.Instance.GetUnlockedPlayerList().Count > 1)
        {
            Coroutine<UIScreen> knightSelector = MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.KnightSelectorScreen, null);
            yield return knightSelector.coroutine;
            knightSelector.Value.gameObject.SetActive(false);
        }
        
        yield return  MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.GameplayClickablePanel, null);
    }

    IEnumerator LoadCombatSFX()
    {
        yield return StartCoroutine(m_CombatTransitionManager.LoadSoundBank(m_CombatTransitionManager.CombatSFXSoundBank, SoundCategory.SFX.ToString()));
    }
    
    void LoadFightData()
    {
        int aTeamLevel = MonoSingleton<ProgressionManager>.Instance.ComputeEffectiveLevel();
        MonoSingleton<CombatManager>.Instance.SetMissionData(mMissionData);
        MonoSingleton<EnemySpawnManager>.Instance.SetMissionData(mMissionData);

        if (MonoSingleton<ProgressionManager>.Instance.TeamLevel > aTeamLevel)
        {
            aTeamLevel = MonoSingleton<ProgressionManager>.Instance.TeamLevel;
        }

        int enemyLevel = aTeamLevel;
        switch (mMissionData.BattleType)
        {
            case EBattleType.EASY:
                enemyLevel = Math.Max(1, enemyLevel - 5);
                break;
            case EBattleType.HARD:
                enemyLevel = Math.Min(109, enemyLevel + 5);
                break;
            default:
                break;
        }


        MonoSingleton<EnemySpawnManager>.Instance.SetEnemyLevel(enemyLevel);
    }

    IEnumerator LoadKnights()
    {
        Dictionary<RData, int> quantityByPool = new Dictionary<RData, int>();
        ReadOnlyCollection<EKnightType> unlockedKnight = MonoSingleton<ProgressionManager>.Instance.GetUnlockedPlayerList();
        for (int i = 0; i < unlockedKnight.Count; i++)
        {
            KnightData knightData = EKnightMap.GetKnightData(unlockedKnight[i]);

            #if ENABLE_CRITTERCISM
            MonoSingleton<CrittercismManager>.Instance.LoggingBreadcrumbs(MonoSingleton<CrittercismManager>.Instance.m_KnightLoadedBC + unlockedKnight[i].ToString());
            #endif

            MonoSingleton<FXManager>.Instance.AddCombatSpecificPool(knightData.m_VisualReference, 1);
            yield return StartCoroutine(m_CombatTransitionManager.LoadSoundBank(knightData.SoundBankToLoad, SoundCategory.SFX.ToString()));

            //KNIGHT VO
            string knightSoundBankVOPath = "Audio/SoundBanks/VO/Knight/" + unlockedKnight[i].ToString() + "/" +
                                    unlockedKnight[i].ToString() + "_" + I2.Loc.LocalizationManager.CurrentLanguageCode;
            RData knightVOSoundBank = RData.FromPath(knightSoundBankVOPath, typeof(GameObject));
            yield return StartCoroutine(m_CombatTransitionManager.LoadSoundBank(knightVOSoundBank, SoundCategory.SFX.ToString()));

            List<PreloadingData> toPreload = knightData.ToPreload;
            for (int j = 0; j < toPreload.Count; j++)
            {
                if (!quantityByPool.ContainsKey(toPreload[j].Object))
                {
                    quantityByPool.Add(toPreload[j].Object, toPreload[j].Quantity);
                    MonoSingleton<FXManager>.Instance.AddCombatSpecificPool(toPreload[j].Object, toPreload[j].Quantity);
                }
            }
        }

        ReadOnlyCollection<EPower> knightPowers =  MonoSingleton<InventoryManager>.Instance.GetEquippedPowers();
        for (int i = 0; i < knightPowers.Count; i++)
        {
            if (mPowersToBeLoaded.IndexOf(knightPowers[i]) < 0)
            {
                mPowersToBeLoaded.Add(knightPowers[i]);
            }   
        }
    }

    IEnumerator LoadEnemies()
    {
        Dictionary<EEnemy, int> toPreloadByEnemy = new Dictionary<EEnemy, int>();
        Dictionary<EEnemy, int> toPreloadByEnemyThisWave = new Dictionary<EEnemy, int>();
        

        if (mMissionData.m_AdditionnalEnnemiesToPreload != null)
        {
            for (int i = 0; i < mMissionData.m_AdditionnalEnnemiesToPreload.Length; i++)
            {
                EEnemy tEnemy = mMissionData.m_AdditionnalEnnemiesToPreload[i];
                if (!toPreloadByEnemy.ContainsKey(tEnemy))
                {
                    toPreloadByEnemy[tEnemy] = 1;
                }
            }

            int currentCount = 0;
            for (int i = mPowersToBeLoaded.Count - 1; i >= 0; i--)
            {
                if (mPowersToBeLoaded[i] == EPower.NONE)
                {
                    continue;
                }

                PowerData powerData = PowerUtil.GetPowerData(mPowersToBeLoaded[i]);
                for (int j = 0; j < powerData.EnemiesToPreload.Count; j++)
                {
                    EEnemy tEnemy = powerData.EnemiesToPreload[j].Enemy;
                    currentCount = !toPreloadByEnemy.ContainsKey(tEnemy) ? 0 : toPreloadByEnemy[tEnemy];
                    toPreloadByEnemy[tEnemy] = currentCount + powerData.EnemiesToPreload[j].Quantity;
                }
            }
        }

        //check every enemies from waves to preload and any enemy preload required by enemies we want to preload
        for (int i = mMissionData.m_CombatZoneConfigList.Count - 1; i >= 0; i--)
        {
            CombatZoneConfig combatZoneConfig = mMissionData.m_CombatZoneConfigList[i];
            List<EEnemy> initialSpawnList = combatZoneConfig.m_InitialEnemyList;

            for (int j = 0; j < combatZoneConfig.m_InitialEnemyList.Count; j++)
            {
                if (initialSpawnList[j] == EEnemy.NONE)
                {
                    continue;
                }

                if (!toPreloadByEnemyThisWave.ContainsKey(initialSpawnList[j]))
                {
                    toPreloadByEnemyThisWave[initialSpawnList[j]] = 1;
                }
                else
                {
                    toPreloadByEnemyThisWave[initialSpawnList[j]] += 1;
                }
            }

            //Initial Spawn
            foreach (KeyValuePair<EEnemy, int> pair in toPreloadByEnemyThisWave)
            {
                if (!toPreloadByEnemy.ContainsKey(pair.Key))
                {
                    toPreloadByEnemy[pair.Key] = pair.Value;
                }
                else if (toPreloadByEnemy[pair.Key] < pair.Value)
                {
                    toPreloadByEnemy[pair.Key] = pair.Value;
                }
            }

            for (int j = 0; j < combatZoneConfig.m_EnemyWaveList.Count; j++)
            {
                EnemyWave wave = combatZoneConfig.m_EnemyWaveList[j];

                if (wave.WaveType == EWaveType.USE_SPAWN_POINTS)
                {
                    for (int k = wave.EnemyInfo.Count - 1; k >= 0; k--)
                    {
                        if (!toPreloadByEnemyThisWave.ContainsKey(wave.EnemyInfo[k].Enemy))
                        {
                            toPreloadByEnemyThisWave[wave.EnemyInfo[k].Enemy] = 1;
                        }
                        else
                        {
                            toPreloadByEnemyThisWave[wave.EnemyInfo[k].Enemy] += 1;
                        }
                    }
                }
                else
                {
                    for (int k = wave.EnemyToSpawnAroundPlayer.Count - 1; k >= 0; k--)
                    {
                        if (!toPreloadByEnemyThisWave.ContainsKey(wave.EnemyToSpawnAroundPlayer[k]))
                        {
                            toPreloadByEnemyThisWave[wave.EnemyToSpawnAroundPlayer[k]] = 1;
                        }
                        else
                        {
                            toPreloadByEnemyThisWave[wave.EnemyToSpawnAroundPlayer[k]] += 1;
                        }
                    }
                }
                
                
                //ONDEATH, or the last wave of the last zone processed
                if (wave.NextWaveCondition == ENextWaveCondition.KILL_ALL_ENEMIES || (i == 0 && j == combatZoneConfig.m_EnemyWaveList.Count - 1))
                {
                    foreach (KeyValuePair<EEnemy, int> pair in toPreloadByEnemyThisWave)
                    {
                        if (!toPreloadByEnemy.ContainsKey(pair.Key))
                        {
                            toPreloadByEnemy[pair.Key] = pair.Value;
                        }
                        else if (toPreloadByEnemy[pair.Key] < pair.Value)
                        {
                            toPreloadByEnemy[pair.Key] = pair.Value;
                        }
                    }
                    toPreloadByEnemyThisWave = new Dictionary<EEnemy, int>();
                }
            }
    	}

	    Dictionary<RData, int> quantityByPool = new Dictionary<RData, int>();

        foreach (KeyValuePair<EEnemy, int> pair in toPreloadByEnemy)
        {
            if (pair.Key == EEnemy.NONE)
            {
                continue;
            }

            yield return EEnemyMap.GetValue(pair.Key).Load();
            EnemyData enemyData = EEnemyMap.GetValue(pair.Key).target as EnemyData;
            m_CombatTransitionManager.AddRDataToUnload(EEnemyMap.GetValue(pair.Key));

            if (MonoSingleton<AssetBundleManager>.Instance.AssetBundleActive)
            {
            }

            List<PreloadingData> toPreload = new List<PreloadingData>();
            toPreload.AddRange(enemyData.ToPreload);

            List<EnemyPreloadingData> enemiesToPreload = enemyData.EnemiesToPreload;
            List<EPower> powerToPreload = enemyData.PowerToPreload;
            if (!RData.IsNullOrEmpty(enemyData.m_IntroCutScene))
            {
                quantityByPool[enemyData.m_IntroCutScene] = 1;
            }
            if (!RData.IsNullOrEmpty(enemyData.m_OutroCutScene))
            {
                quantityByPool[enemyData.m_OutroCutScene] = 1;
            }

            for (int i = 0; i < enemiesToPreload.Count; i++)
            {
                #if ENABLE_CRITTERCISM
                MonoSingleton<CrittercismManager>.Instance.LoggingBreadcrumbs(MonoSingleton<CrittercismManager>.Instance.m_EnemyLoadedBC + enemiesToPreload[i].Enemy.ToString());
                #endif


                yield return EEnemyMap.GetValue(enemiesToPreload[i].Enemy).Load();
                EnemyData enemyToPreloadData = EEnemyMap.GetValue(enemiesToPreload[i].Enemy).target as EnemyData;
                m_CombatTransitionManager.AddRDataToUnload(EEnemyMap.GetValue(enemiesToPreload[i].Enemy));

                if (MonoSingleton<AssetBundleManager>.Instance.AssetBundleActive)
                {
                }

                yield return StartCoroutine(m_CombatTransitionManager.LoadSoundBank(enemyToPreloadData.SoundBankToLoad, SoundCategory.SFX.ToString()));

                for (int j = 0; j < enemiesToPreload[i].Quantity; j++)
                {
                    toPreload.AddRange(enemyToPreloadData.ToPreload);
                }
            }

            for (int i = toPreload.Count - 1; i >= 0; i--)
            {
                if (quantityByPool.ContainsKey(toPreload[i].Object))
                {
                    quantityByPool[toPreload[i].Object] += (toPreload[i].Quantity * pair.Value);
                }
                else
                {
                    quantityByPool[toPreload[i].Object] = (toPreload[i].Quantity * pair.Value);
                }
            }

            for (int i = 0; i < powerToPreload.Count; i++)
            {
                if (mPowersToBeLoaded.IndexOf(powerToPreload[i]) < 0)
                {
                    mPowersToBeLoaded.Add(powerToPreload[i]);
                    #if ENABLE_CRITTERCISM
                    MonoSingleton<CrittercismManager>.Instance.LoggingBreadcrumbs(MonoSingleton<CrittercismManager>.Instance.m_PowerLoadedBC + powerToPreload[i].ToString());
                    #endif
                }
            }
            yield return StartCoroutine(m_CombatTransitionManager.LoadSoundBank(enemyData.SoundBankToLoad, SoundCategory.SFX.ToString()));
        }

        foreach (KeyValuePair<RData, int> pair in quantityByPool)
        {
            MonoSingleton<FXManager>.Instance.AddCombatSpecificPool(pair.Key, pair.Value);
        }
    }

    IEnumerator LoadLevel()
    {
        List<GameObject> combatZoneList = new List<GameObject>();

        List<CombatZoneConfig> combatZoneConfigs = mMissionData.m_CombatZoneConfigList;
        if (mMissionData.m_IntroSequence.target != null)
        {
            RData introSequenceData = mMissionData.m_IntroSequence;
            m_CombatTransitionManager.AddRDataToUnload(introSequenceData);
            yield return introSequenceData.Load();

            AbstractIntroSequence introSequence = (UnityEngine.Object.Instantiate(introSequenceData.target) as GameObject).GetComponent<AbstractIntroSequence>();
            MonoSingleton<CombatManager>.Instance.SetIntroSequence(introSequence);
            if (introSequence.HasDataToPreload())
            {
                introSequence.PreloadData();
                m_CombatTransitionManager.AddRDataToUnload(introSequence.DataToPreload);
            }
        }
        
        GameObject generatedLevel = new GameObject("GeneratedLevel");
        
        GameObject combatZones = new GameObject("CombatZones");
        combatZones.transform.parent = generatedLevel.transform;
        
        CombatZone[] availableCombatZones = UnityEngine.Object.FindObjectsOfType<CombatZone>();
        availableCombatZones = availableCombatZones.OrderBy(e => -e.gameObject.transform.position.x).ToArray();
        for (int i = 0; i < combatZoneConfigs.Count; i++)
        {
            if(i < availableCombatZones.Length)
            {
                GameObject combatZone = availableCombatZones[i].gameObject;
                combatZone.transform.parent = combatZones.transform;
                combatZoneList.Add(combatZone);
            }
        }

        float timeElapsed = 0;
        MonoSingleton<CombatManager>.Instance.Entrance = UnityEngine.Object.FindObjectOfType<CombatZoneEntrance>();
        while(MonoSingleton<CombatManager>.Instance.Entrance == null && timeElapsed < 10f)
        {
            Debug.Log("Waiting for CombatZoneEntrance Object to be loaded");
            MonoSingleton<CombatManager>.Instance.Entrance = UnityEngine.Object.FindObjectOfType<CombatZoneEntrance>();
            timeElapsed += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        MonoSingleton<CombatManager>.Instance.SetCombatZoneList(combatZoneList);
    }

    IEnumerator LoadPowers()
    {
        for (int i = mPowersToBeLoaded.Count - 1;  i >= 0; i--)
        {
            if (mPowersToBeLoaded[i] == EPower.NONE)
            {
                continue;
            }


            Debug.Log("**************************************************** : " + mPowersToBeLoaded[i]);
            PowerData powerData = PowerUtil.GetPowerData(mPowersToBeLoaded[i]);
            if (MonoSingleton<AssetBundleManager>.Instance.AssetBundleActive)
            {
                yield return StartCoroutine (MonoSingleton<AssetBundleManager>.Instance.OpenBundle (PowerUtil.GetPowerBundleVOKey(powerData)));
            }

            List<PreloadingData> toPreload = powerData.ToPreload;
        
            for(int j = toPreload.Count - 1; j >= 0; j--)
            {
                MonoSingleton<FXManager>.Instance.AddPowerPool(toPreload[j].Object, toPreload[j].Quantity);
            }
            yield return StartCoroutine(m_CombatTransitionManager.LoadSoundBank(powerData.SoundBankToLoad, SoundCategory.SFX.ToString()));

            RData soundBankRData = PowerUtil.GetPowerVOSoundBank(powerData);
            if (!RData.IsNullOrEmpty(soundBankRData))
            {
                yield return StartCoroutine(m_CombatTransitionManager.LoadSoundBank(soundBankRData, SoundCategory.VO.ToString()));
            }
        }
    }

    IEnumerator LoadPools()
    {   
        yield return MonoSingleton<FXManager>.Instance.LoadGenericCombatPool();
        yield return MonoSingleton<FXManager>.Instance.LoadCombatSpecificPool();
        yield return MonoSingleton<FXManager>.Instance.LoadPowerPool();  
    }
}

using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using FrimaEngine;
using FrimaTools;
using BestHTTP;

/// <summary>
/// Awake and Start do the setup; the screen opens only after the save data has finished loading.
/// </summary>
[FrimaManager]
public class TestPowerStarter : MonoBehaviour {
	public RData m_MissionData;
	/// <summary>
	/// Static, so the logger and CSVLoggerProxy are set up once per app run, even if this component
	/// is created again.
	/// </summary>
	private static LogWrapper mLog = null;

	void Awake () {

		//CSVLogger
		if (mLog == null)
		{
			mLog = FrimaEngine.Debug.GetLogger(typeof(Starter));
			CSVLoggerProxy.Init(mLog);
		}
	}
	
	void Start () {
		// If the managers are already up, the event will not fire again, so the handler is called
		// directly instead.
		if (ManagerLauncher.Instance.IsInit)
		{
			OnManagersLaunched();
		} else {
			ManagerLauncher.OnManagersLaunched += OnManagersLaunched;
		}

		CSVLoggerProxy.Info("<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<");
		CSVLoggerProxy.Info("<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<");
		CSVLoggerProxy.Info("Lego Nex App Started at " + UnbiasedTime.Instance.UtcNow().ToString());
		CSVLoggerProxy.Info("<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<");
	}
	
	private void OnManagersLaunched() {
		// Unsubscribe so the chain starts only once, whichever way the handler was reached.
		ManagerLauncher.OnManagersLaunched -= OnManagersLaunched;
		StartCoroutine(InitializeGame());
	}

	/// <summary>
	/// The order matters: design data before progression init, power data before power progression,
	/// and save loading only after the app configuration is ready.
	/// </summary>
	protected virtual IEnumerator InitializeGame() {
		Input.multiTouchEnabled = false;

		// Finish the bundle update check before any bundle is opened.
		yield return StartCoroutine(MonoSingleton<AssetBundleManager>.Instance.CheckAssetBundleUpdate(false));

		Debug.Log("Starter :: PrePoolGenericFX Start " + DateTime.UtcNow);
		//Pre pool some generic free floating fx so we don't have any delay emitting them
		MonoSingleton<FXManager>.Instance.PrePoolGenericFX();

		//No delay, load the screen to make sure that we have dummy buttons before other screen loads.
		Debug.Log("Starter :: LoadDialogScreen Start " + DateTime.UtcNow);
		MonoSingleton<DialogManager>.Instance.LoadDialogPopup();
		//No delay, load the screen to make sure that we have the screen loaded for when the tutorial triggers.
		Debug.Log("Starter :: LoadTutorialScreen Start " + DateTime.UtcNow);
		MonoSingleton<TutorialManager>.Instance.LoadTutorialScreen();
		
		Debug.Log("Starter :: LoadDesignData Start " + DateTime.UtcNow);
		yield return StartCoroutine(LoadDesignData());

		//Initialize progression only after doing a LoadGameData
        MonoSingleton<ProgressionManager>.Instance.InitProgression();

		Debug.Log("Starter :: LoadSoundBanks Start " + DateTime.UtcNow);
		yield return StartCoroutine(LoadSoundBanks());

		Debug.Log("Starter :: LoadPowerData Start " + DateTime.UtcNow);
		yield return StartCoroutine(LoadPowerData());

		Debug.Log("Starter :: PreLoadKnightData Start " + DateTime.UtcNow);
		yield return StartCoroutine(PreLoadKnightData());

		yield return new WaitForEndOfFrame(); //we need this wait so the data gets field in the above so the managers wont access null data out of any order

		// Subscribe before Initialize, so an event raised during Initialize is not missed.
		MonoSingleton<LegoIdManager>.Instance.OnAppConfigurationReady += HandleAppConfigurationReady;
		MonoSingleton<LegoIdManager>.Instance.Initialize();
		MonoSingleton<LootManager>.Instance.Initialize();
	}

	private void HandleAppConfigurationReady() {
		// One-shot handler, so a later configuration event does not reload the save.
		MonoSingleton<LegoIdManager>.Instance.OnAppConfigurationReady -= HandleAppConfigurationReady;

		// Simulate Manager depency: continue initialization
		MonoSingleton<SaveManager>.Instance.LoadGameData(HandleSavegameLoaded);
	}

	private void HandleSavegameLoaded() {
		LaunchGame();
	}

    /// <summary>
    /// Load all design data asset bundles
    /// </summary>
    private IEnumerator LoadDesignData() {
        //Daily Bonus
        yield return StartCoroutine(MonoSingleton<AssetBundleManager>.Instance.OpenBundle("DesignBalancing/DailyBonus"));
		//Item
		yield return StartCoroutine(MonoSingleton<AssetBundleManager>.Instance.OpenBundle("DesignBalancing/Item"));
		//Loot
        yield return StartCoroutine(MonoSingleton<AssetBundleManager>.Instance.OpenBundle("DesignBalancing/Loot"));
		//Mission
		yield return StartCoroutine(MonoSingleton<AssetBundleManager>.Instance.OpenBundle("DesignBalancing/Mission"));		
		//Progression
		yield return StartCoroutine(MonoSingleton<AssetBundleManager>.Instance.OpenBundle("DesignBalancing/Progression"));		
		//Random Battle
		yield return StartCoroutine(MonoSingleton<AssetBundleManager>.Instance.OpenBundle("DesignBalancing/RandomBattle"));		
		//Zone
		yield return StartCoroutine(MonoSingleton<AssetBundleManager>.Instance.OpenBundle("DesignBalancing/Zone"));	
    }

	private IEnumerator LoadSoundBanks() {
		List<RData> soundBankToLoad = new List<RData>();
		soundBankToLoad.Add(ERDataUtil.ToRData(SoundPrefab.Music_Main));
		soundBankToLoad.Add(ERDataUtil.ToRData(SoundPrefab.SFX_UI));

        yield return MonoSingleton<AudioManager>.Instance.LoadSoundBanks(soundBankToLoad);

		MonoSingleton<GameAudioManager>.Instance.Play2DMusic(EMusic.InFortexMusic.ToString());
    }

	private IEnumerator LoadPowerData()
    {
        yield return StartCoroutine(MonoSingleton<AssetBundleManager>.Instance.OpenBundle("Power/Design/Data"));

		List<RData> powerDataList = EPowerMap.GetPowerRDataList();

        for (int i=powerDataList.Count-1; i>=0; --i)
        {
			// Null or empty entries in the power map are skipped.
			if (RData.IsNullOrEmpty(powerDataList[i])) continue;

			PowerData powerData = powerDataList[i].target as PowerData;

			// Targets of any other type are skipped. A negative or out-of-range m_ReleaseDate
			// makes FromFileTimeUtc throw, which ends this coroutine.
			if(powerData != null)
			{
				//At this moment, only ReleaseDate of power is stored in filetime format(for parsing)
				//Convert the release date to DateTime here
				powerData.Init(DateTime.FromFileTimeUtc(powerData.m_ReleaseDate));
				PowerUtil.AddPower(powerData.PowerID, powerData);
			}
        }

		// Runs only after every power has been added through PowerUtil.AddPower.
		ProgressionManager.PowerProgressionManager.Init();
    }

	private IEnumerator PreLoadKnightData() {
		List<RData> knightDataList = EKnightMap.GetKnightRDataList();

		for (int i=0; i<knightDataList.Count; ++i)
		{
			// Loads one at a time in list order, waiting for each load to finish.
			yield return knightDataList[i].Load();
		}
	}

	protected virtual void LaunchGame() {
		// Set in the inspector. If its target is not a MissionData, null is passed on to the
		// screen.
		MissionData missionData = m_MissionData.target as MissionData;

		ScreenInfo next = new ScreenInfo(EScreen.PowerSelectorCollection, missionData);

		MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.PowerSelectorBattle, true, next);
	}

	void OnDestroy() {
		// Also removed here in case this object is destroyed before the managers launch.
		ManagerLauncher.OnManagersLaunched -= OnManagersLaunched;

		CSVLoggerProxy.Info(">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>");
		CSVLoggerProxy.Info("Lego Nex App Ended at " + UnbiasedTime.Instance.UtcNow().ToString());
		CSVLoggerProxy.Info(">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>");
		CSVLoggerProxy.Info(">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>");
	}
}

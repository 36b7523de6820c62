using System;
using System.Collections.Generic;
using System.IO;
using FrimaEngine;
using UnityEngine;
using Xunit;

public class TutorialTests : GameTest, IClassFixture<ServerFixture>
{
	readonly ServerFixture mServer;

	public TutorialTests(ServerFixture aServer)
	{
		mServer = aServer;
	}

	internal static SplashScreen BootToSplash(string aPersistentPath, string aUrl)
	{
		// The test begins behind the access-code gate: once the boot has opened it, the gate's route on the right
		// code (KeyCodeScreen.ShowSplashScreen) shows the splash, enables its buttons, then hides the gate.
		Program.Boot(aPersistentPath, aUrl);
		KeyCodeScreen lGate = null;
		Assert.True(RunUntil(() => (lGate = UnityEngine.Object.FindObjectOfType<KeyCodeScreen>()) != null && lGate.m_Button.gameObject.activeInHierarchy, 60f));
		Coroutine<UIScreen> lShown = MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.SplashScreen);
		Assert.True(RunUntil(() => !lShown.keepWaiting, 10f));
		SplashScreen lSplash = (SplashScreen)lShown.Value;
		lSplash.ActivateButtons(true);
		MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(lGate);
		Run(0.5f);
		Assert.Null(UnityEngine.Object.FindObjectOfType<KeyCodeScreen>());
		return lSplash;
	}

	/// <summary>The save the game wrote when its tutorial ended, kept for the run once a test has played the tutorial through.</summary>
	static byte[] sTutorialDoneSave;

	/// <summary>
	/// Boots to the splash for a player whose tutorial is done: the device holds the save the game wrote at the
	/// end of a tutorial played through from Play (once a run).
	/// </summary>
	internal static SplashScreen BootToSplashWithTutorialDone(string aPersistentPath, string aUrl)
	{
		string lSave = Path.Combine(aPersistentPath, "SaveGame.bin");
		if (sTutorialDoneSave == null)
		{
			BuildLevelsOnLoad();
			BootToSplash(aPersistentPath, aUrl);
			Assert.True(Program.Tap("Play"));
			PlayTheTutorialToItsEnd();
			sTutorialDoneSave = File.ReadAllBytes(lSave);
			NewWorld();
		}
		File.WriteAllBytes(lSave, sTutorialDoneSave);
		return BootToSplash(aPersistentPath, aUrl);
	}

	static TutorialManager Tutorial { get { return MonoSingleton<TutorialManager>.Instance; } }

	/// <summary>
	/// What the levels hold, built when they load (scenes are not written): the world map with the
	/// onboarding zone's two missions, and each tutorial battle's arena.
	/// </summary>
	internal static void BuildLevelsOnLoad()
	{
		PlayerLoopStandIn.LevelLoaded += aLevel =>
		{
			if (aLevel == EScene.WorldMap.ToString()) WorldMapTests.BuildMapObjects(EZone.Onboarding, null, "Battle/Mission01", "Battle/Mission02");
			foreach (string lName in new[] { "Mission01", "Mission02" })
			{
				MissionData lMission = BattleTests.Mission(lName);
				if (aLevel == lMission.m_Scene.ToString()) BattleTests.BuildArena(lMission.m_CombatZoneConfigList.Count);
			}
		};
	}

	/// <summary>
	/// On the world map, once the step points at the mission's cube, the vehicle drives to it; the
	/// tutorial battle begins, the knight fights each zone and opens the last chest, and the result
	/// screen leads back to the map.
	/// </summary>
	static void DriveToMissionAndWinItsBattle(ETutorialStep aMarkerStep, int aMission)
	{
		Assert.True(RunUntil(() => Tutorial.GetCurrentSubStep() == aMarkerStep && MonoSingleton<WorldMapManager>.IsInstantiated && MonoSingleton<WorldMapManager>.Instance.IsReadyForTutorial, 20f));
		// The tutorial's arrow points at the mission's cube: a tap on the ground beside it drives the vehicle there.
		Transform lCube = null;
		Assert.True(RunUntil(() => (lCube = Tutorial.GetTutorialArrow().GetTarget()) != null && lCube.GetComponent<CombatCube>() != null, 10f));
		Assert.Equal(MonoSingleton<WorldMapManager>.Instance.m_Zones[0].m_SpawnManager.MissionSpawnList[aMission], lCube.GetComponent<CombatCube>());
		InputStandIn.Touch(Camera.main.WorldToScreenPoint(lCube.position + new Vector3(3f, 0f, 0f)));
		Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<CombatCamera>() != null, 20f));
		UnityEngine.Object.FindObjectOfType<CombatIntroFortrex>().OnDoorOpened();	// the door animation's event
		if (aMission > 0)
		{
			// Lance, found at the end of mission 1, now joins Clay: the knight selector shows.
			Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<KnightSelectorScreen>() != null, 10f));
			Run(0.5f);
			Assert.True(Program.Tap("Clay") && Program.Tap("Lance") && Program.Tap("Fight"));
		}
		Assert.True(RunUntil(() => BattleTests.Combat.GetControlledKnight() != null && BattleTests.Combat.GetControlledKnight().IsListeningInput, 15f));
		for (int i = 0; i < BattleTests.Combat.MissionData.m_CombatZoneConfigList.Count; i++)
		{
			BattleTests.EnterZone(i);
			Assert.True(RunUntil(() => BattleTests.Spawner.IsFightOngoing(), 10f));
			BattleTests.FightZone();
		}
		LootChest lChest = null;
		Assert.True(RunUntil(() => (lChest = UnityEngine.Object.FindObjectOfType<LootChest>()) != null, 10f));
		BattleTests.Touch(lChest.transform.position);	// the knight walks to the chest and opens it
		BattleTests.TapThroughEndEvent();
		CombatResultScreenWin lResult = null;
		Assert.True(RunUntil(() => (lResult = UnityEngine.Object.FindObjectOfType<CombatResultScreenWin>()) != null, 30f));
		Run(0.1f);	// the screen's start hides Next until its flow has added the XP
		Assert.True(RunUntil(() => lResult.m_NextButton.activeInHierarchy && lResult.m_NextButton.GetComponent<ButtonIgloo>().Press(), 20f));
		Assert.True(RunUntil(() => Array.Exists(new[] { lResult.m_BigWorldMapButton, lResult.m_WorldMapButton }, b => b.activeInHierarchy && b.GetComponent<ButtonIgloo>().Press()), 20f));
	}

	/// <summary>Once the tutorial's arrow points at a button during aStep, taps that button; returns it.</summary>
	static ButtonIgloo TapWhereTheArrowPoints(ETutorialStep aStep)
	{
		TutorialArrowScreen lArrow = Tutorial.GetTutorialArrow();
		ButtonIgloo lButton = null;
		Assert.True(RunUntil(() => Tutorial.GetCurrentSubStep() == aStep && lArrow.ArrowContainer.gameObject.activeInHierarchy && lArrow.GetTarget() != null && (lButton = lArrow.GetTarget().GetComponent<ButtonIgloo>()) != null, 20f));
		Assert.True(lButton.Press());
		return lButton;
	}

	/// <summary>The power collection: the power unlocked by the tutorial is tapped once its unlock has played, then Back.</summary>
	static void UnlockThePowerInTheCollection()
	{
		Assert.Equal(TutorialManager.INITIAL_POWER, TapWhereTheArrowPoints(ETutorialStep.PowerCollectionUnlockPower).GetComponentInParent<PowerIcon>().Power);
		Assert.Equal("Back", TapWhereTheArrowPoints(ETutorialStep.PowerCollectionBackButton).name);
	}

	/// <summary>From the world map after Play: both missions won, the power unlocked in the collection between them, until the tutorial ends.</summary>
	static void PlayTheTutorialToItsEnd()
	{
		DriveToMissionAndWinItsBattle(ETutorialStep.ToMission1, 0);
		UnlockThePowerInTheCollection();
		DriveToMissionAndWinItsBattle(ETutorialStep.MoveToEvaMission, 1);
		Assert.True(RunUntil(() => !Tutorial.IsTutorialActive, 20f));
	}

	/// <summary>Quits and starts the game again on the same save, up to the splash.</summary>
	SplashScreen Restart()
	{
		NewWorld();
		BuildLevelsOnLoad();
		return BootToSplash(mPersistentPath, mServer.Url);
	}

	// A first Play runs every step of the tutorial through the game's own screens and buttons (the video, the
	// world map's marker, mission 1, the collection's unlocked power and Back, mission 2 with its charge-attack
	// tutorial, the memory bits, the third power); each step is saved, so the next start skips the tutorial: Play
	// opens the main menu.
	[Fact]
	public void PlayRunsTheTutorialToItsEndAndTheNextPlayOpensTheMainMenu()
	{
		BuildLevelsOnLoad();
		BootToSplash(mPersistentPath, mServer.Url);
		List<ETutorialStep> lSteps = new List<ETutorialStep>();
		Tutorial.OnTutorialStepCompleted += lSteps.Add;
		Assert.True(Program.Tap("Play"));
		Assert.True(Tutorial.IsTutorialActive);
		Assert.Equal(ProgressionManager.PowerProgressionManager.ScanEnergyMax, ProgressionManager.PowerProgressionManager.ScanEnergy);
		Assert.False(MonoSingleton<ProgressionManager>.Instance.IsChargeAttackUnlocked);

		PlayTheTutorialToItsEnd();
		ETutorialStep[] lExpected = { ETutorialStep.PowerScan1, ETutorialStep.ToMission1, ETutorialStep.TutorialMission1, ETutorialStep.GoToPowerCollection, ETutorialStep.ToMission2, ETutorialStep.TutorialMission2, ETutorialStep.EquipmentImprovementGiveMemoryBit, ETutorialStep.SetThirdPowerUnlockedTutorial, ETutorialStep.CompleteTutorial };
		Assert.Equal(lExpected, lSteps);
		Assert.Equal(200, MonoSingleton<InventoryManager>.Instance.Wallet.GetStoredCurrencyByType(ECurrencyType.MemoryBit));

		Restart();
		Assert.Equal(Tutorial.TutorialStepList.Length, Tutorial.CurrentTutorialStepIndex);
		Assert.True(ProgressionManager.PowerProgressionManager.IsPowerUnlocked(TutorialManager.INITIAL_POWER));
		Assert.True(MonoSingleton<ProgressionManager>.Instance.IsChargeAttackUnlocked);	// mission 2's charge-attack tutorial
		Assert.True(Program.Tap("Play"));
		Assert.True(RunUntil(() => Application.loadedLevelName == EScene.MainMenu.ToString() && UnityEngine.Object.FindObjectOfType<MainMenuUI>() != null, 10f));
		Assert.False(Tutorial.IsTutorialActive);
	}

	// Quit after the collection step, the game resumes from its own save at the next step (the world map's
	// marker on mission 2), with the power the tutorial unlocked.
	[Fact]
	public void TutorialResumesFromTheStepItSaved()
	{
		BuildLevelsOnLoad();
		BootToSplash(mPersistentPath, mServer.Url);
		Assert.True(Program.Tap("Play"));
		DriveToMissionAndWinItsBattle(ETutorialStep.ToMission1, 0);
		UnlockThePowerInTheCollection();
		Assert.True(RunUntil(() => Tutorial.CurrentTutorialStepIndex == 4, 10f));

		Restart();
		Assert.Equal(4, Tutorial.CurrentTutorialStepIndex);
		Assert.True(Program.Tap("Play"));
		Assert.True(RunUntil(() => Tutorial.GetCurrentSubStep() == ETutorialStep.MoveToEvaMission && MonoSingleton<WorldMapManager>.IsInstantiated && MonoSingleton<WorldMapManager>.Instance.IsReadyForTutorial, 20f));
		Assert.True(ProgressionManager.PowerProgressionManager.IsPowerUnlocked(TutorialManager.INITIAL_POWER));
		Assert.True(MonoSingleton<ProgressionManager>.Instance.IsMissionCompleted(BattleTests.Mission("Mission01").Id));
	}
}

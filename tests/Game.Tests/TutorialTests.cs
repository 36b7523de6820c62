using System;
using System.Collections.Generic;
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
		// The test begins behind the access-code gate: once the boot has opened it, the splash opens as the gate's right code leaves it.
		Program.Boot(aPersistentPath, aUrl);
		KeyCodeScreen lGate = null;
		Assert.True(RunUntil(() => (lGate = UnityEngine.Object.FindObjectOfType<KeyCodeScreen>()) != null && lGate.m_Button.gameObject.activeInHierarchy, 60f));
		MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.SplashScreen);
		Run(0.5f);
		SplashScreen lSplash = UnityEngine.Object.FindObjectOfType<SplashScreen>();
		lSplash.ActivateButtons(true);
		return lSplash;
	}

	static TutorialManager Tutorial { get { return MonoSingleton<TutorialManager>.Instance; } }

	[Fact]
	public void FirstPlayEntersTheFirstStepWithTheInitialPower()
	{
		SplashScreen lSplash = BootToSplash(mPersistentPath, mServer.Url);
		Assert.Equal(-1, Tutorial.CurrentTutorialStepIndex);
		lSplash.OnClickPlay();
		Run(0.5f);
		Assert.True(Tutorial.IsTutorialActive);
		Assert.Equal(0, Tutorial.CurrentTutorialStepIndex);
		Assert.Equal(ETutorialStep.PowerScan1, Tutorial.GetCurrentMainStep());
		Assert.IsType<VideoTutorialStep>(Tutorial.GetCurrentTutorielStepScript());
		Assert.False(lSplash.gameObject.activeSelf);
		PowerProgressionManager lPowers = ProgressionManager.PowerProgressionManager;
		Assert.True(lPowers.IsPowerUnlocked(TutorialManager.INITIAL_POWER));
		Assert.Equal(TutorialManager.INITIAL_POWER, PowerSelectorManager.PowerUnlocked.PowerID);
		Assert.Equal(lPowers.ScanEnergyMax, lPowers.ScanEnergy);
		Assert.False(MonoSingleton<ProgressionManager>.Instance.IsChargeAttackUnlocked);
	}

	// A game saved at step aSavedIndex resumes there: the level-free steps 6 (memory bits up to 200),
	// 7 (third power shown) and 8 run to the end, each saved; a restarted game then skips the tutorial.
	[Theory]
	[InlineData(6, 200)]
	[InlineData(7, 0)]
	public void SavedStepResumesAndCompletesTheTutorial(int aSavedIndex, int aBits)
	{
		SplashScreen lSplash = BootToSplash(mPersistentPath, mServer.Url);
		Tutorial.CurrentTutorialStepIndex = aSavedIndex;
		int lCompleted = 0;
		List<ETutorialStep> lSteps = new List<ETutorialStep>();
		Tutorial.OnTutorialCompleted += () => lCompleted++;
		Tutorial.OnTutorialStepCompleted += lSteps.Add;
		lSplash.OnClickPlay();
		Assert.True(RunUntil(() => lCompleted > 0, 10f));
		ETutorialStep[] lExpected = { ETutorialStep.EquipmentImprovementGiveMemoryBit, ETutorialStep.SetThirdPowerUnlockedTutorial, ETutorialStep.CompleteTutorial };
		Assert.Equal(lExpected[(aSavedIndex - 6)..], lSteps);
		Assert.False(Tutorial.IsTutorialActive);
		Assert.Equal(Tutorial.TutorialStepList.Length, Tutorial.CurrentTutorialStepIndex);
		Assert.Equal(aBits, MonoSingleton<InventoryManager>.Instance.Wallet.GetStoredCurrencyByType(ECurrencyType.MemoryBit));
		Assert.Equal(EPower.THUNDERSHOCK, PowerSelectorManager.PowerUnlocked.PowerID);

		PlayerLoopStandIn.Reset();
		lSplash = BootToSplash(mPersistentPath, mServer.Url);
		Assert.Equal(Tutorial.TutorialStepList.Length, Tutorial.CurrentTutorialStepIndex);
		Assert.False(Tutorial.StartTutorial());
	}

	[Fact]
	public void SkippedTutorialUnlocksTheKnightsAndGoesToTheMainMenu()
	{
		SplashScreen lSplash = BootToSplash(mPersistentPath, mServer.Url);
		lSplash.StartWithoutTutorial();
		Assert.True(RunUntil(() => Application.loadedLevelName == "MainMenu", 10f));
		foreach (EKnightType lKnight in new[] { EKnightType.Clay, EKnightType.Lance, EKnightType.Macy, EKnightType.Aaron, EKnightType.Axl })
		{
			Assert.True(MonoSingleton<ProgressionManager>.Instance.IsKnightTypeUnlocked(lKnight));
		}
		Assert.False(Tutorial.IsTutorialActive);
	}
}

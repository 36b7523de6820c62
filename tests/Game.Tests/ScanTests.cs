using System;
using System.IO;
using System.Linq;
using FrimaEngine;
using UnityEngine;
using Vuforia;
using Xunit;

/// <summary>
/// The shield scanner level: a contour marker seen by the AR tracker in the target frame scans its
/// power, paid with scan energy; refusals give their popups.
/// </summary>
public class ScanTests : GameTest
{
	internal const uint PLAIN_BORDER = 1000, THUNDERSHOCK_BORDER = 1001, UNRELEASED_BORDER = 1007;

	internal static PowerProgressionManager Powers { get { return ProgressionManager.PowerProgressionManager; } }

	public override void Dispose()
	{
		QRCodeHandler.StopCodeReader();
		CameraDevice.Instance.ClearImage();
		base.Dispose();
	}

	#region Helpers
	/// <summary>A player whose save holds only the first power, as SaveManager restores it, at the main menu.</summary>
	internal static void StartWithFirstPowerOnly()
	{
		NavigationTests.OpenMainMenu();
		Powers.ClearProgression();
		Powers.UnlockPower(TutorialManager.INITIAL_POWER);
	}

	/// <summary>Enters the scanner level (from the main menu's Scan button when shown), builds its objects and runs its intro until the camera looks for shields.</summary>
	internal static ShieldScanner OpenScanner()
	{
		if (Program.Tap("Scan")) Run(1.5f);
		else NavigationTests.Screens.ChangeLevel(EScene.ShieldScanner, true, null, true);
		Assert.True(RunUntil(() => Application.loadedLevelName == "ShieldScanner"));
		ShieldScanner lScanner = (UnityEngine.Object.Instantiate(Resources.Load("Scan/ShieldScannerLevel")) as GameObject).GetComponent<ShieldScanner>();
		Animator lCamera = lScanner.m_WorldCamera.GetComponent<Animator>();
		Assert.True(RunUntil(() => lCamera.GetBool("GoingUp")));
		// The end of the camera's intro clip (its animation event).
		lScanner.m_WorldCamera.SendMessage("OnCompletedAnimation");
		Assert.True(RunUntil(() => QRCodeHandler.IsCodeReaderActive));
		return lScanner;
	}

	/// <summary>Where a shield held in front of the device shows in the middle of the target frame.</summary>
	internal static Vector3 InTargetFrame()
	{
		ShieldScannerUI lUI = UnityEngine.Object.FindObjectOfType<ShieldScannerUI>();
		Vector3 lScreen = lUI.m_ScreenCameras[0].WorldToScreenPoint(lUI.GetTargetFrame().transform.position);
		return Camera.main.ScreenToWorldPoint(new Vector3(lScreen.x, lScreen.y, 1f));
	}

	internal static void PresentShield(uint aBorder)
	{
		ContourMarkerTrackerBehaviour.FindTracker().Present(aBorder, InTargetFrame());
		Run(0.5f);
	}

	internal static void AssertPowerCollectionOpensWith(EPower aPower)
	{
		Assert.True(RunUntil(() => Application.loadedLevelName == "PowerCollection"));
		Assert.Equal(aPower, PowerSelectorManager.PowerUnlocked.PowerID);
	}

	/// <summary>The saved stars of a power, read back from the device as the game reads its save (-1: not in the save).</summary>
	internal static int SavedStars(EPower aPower)
	{
		byte[] lBytes = null;
		new LocalStorage().Read((aResult, aBytes) => lBytes = aBytes);
		using (BinaryReader lReader = new BinaryReader(new MemoryStream(lBytes)))
		{
			var lList = new SaveGameSerializer().ReadSaveData(lReader).m_ProgressionData.m_PowerProgression.m_PowerProgressionList;
			int i = lList.FindIndex(p => p.m_Power == aPower);
			return i < 0 ? -1 : lList[i].m_StartCount;
		}
	}
	#endregion

	[Fact]
	public void ShieldInTargetFrameUnlocksPowerThenRescanAddsStar()
	{
		StartWithFirstPowerOnly();
		PersistentTimer lDailyBonus = MonoSingleton<ProgressionManager>.Instance.m_DailyBonusTimer;
		lDailyBonus.Start(TimeSpan.FromHours(4));
		OpenScanner();
		// A shield seen outside the frame is only tracked.
		ContourMarkerTrackerBehaviour.FindTracker().Present(THUNDERSHOCK_BORDER, InTargetFrame() + new Vector3(0.3f, 0f, 0f));
		Run(1f);
		Assert.False(Powers.IsPowerUnlocked(EPower.THUNDERSHOCK));

		PresentShield(THUNDERSHOCK_BORDER);
		AssertPowerCollectionOpensWith(EPower.THUNDERSHOCK);
		Assert.True(Powers.IsPowerUnlocked(EPower.THUNDERSHOCK));
		Assert.Equal(0, Powers.GetProgression(EPower.THUNDERSHOCK).StarCount);
		Assert.Equal(2f, Powers.ScanEnergy, 2);
		Assert.False(lDailyBonus.Ongoing);
		Assert.Equal(0, SavedStars(EPower.THUNDERSHOCK));

		OpenScanner();
		PresentShield(THUNDERSHOCK_BORDER);
		AssertPowerCollectionOpensWith(EPower.THUNDERSHOCK);
		Assert.Equal(1, Powers.GetProgression(EPower.THUNDERSHOCK).StarCount);
		Assert.Equal(1f, Powers.ScanEnergy, 2);
		Assert.Equal(1, SavedStars(EPower.THUNDERSHOCK));
	}

	// Stars cost m_PowerUpgradeCosts[stars] (1, 2, 3, 4, 5); the cap at team level 1 is 4.
	[Theory]
	[InlineData(PLAIN_BORDER, 0, 3f, "PlainShieldScanPopup")]
	[InlineData(UNRELEASED_BORDER, 0, 3f, "GenericPopupInfo")]	// release date in the future
	[InlineData(THUNDERSHOCK_BORDER, 2, 2f, "NexoChargePopup")]	// costs 3: wait for the refill
	[InlineData(THUNDERSHOCK_BORDER, 4, 4f, "NexoChargeLevelPopup")]	// costs 5, above the cap
	[InlineData(THUNDERSHOCK_BORDER, 5, 4f, "GenericPopupInfo")]	// already at the most stars
	public void RefusedScanShowsItsPopupAndSpendsNothing(uint aBorder, int aStars, float aEnergy, string aPopup)
	{
		NavigationTests.OpenMainMenu();
		PowerData lPower = PowerUtil.GetByShieldBorderID(aBorder.ToString());
		if (lPower != null) Powers.SetStarCount(lPower.PowerID, aStars);
		Powers.ScanEnergy = aEnergy;
		OpenScanner();
		PresentShield(aBorder);
		Assert.True(RunUntil(() => UnityEngine.Object.FindObjectsOfType<UIScreen>().Any(s => s.GetType().Name == aPopup), 5f));
		if (aBorder == UNRELEASED_BORDER) Assert.Equal(I2.Loc.LocalizationManager.GetTermTranslation("Scanning/UNRELEASED_POWER"), SignInTests.ShownPopupText());

		ContourMarkerTrackerBehaviour.FindTracker().Lose(aBorder);
		Assert.True(Program.Tap("OK"));
		Run(2f);
		Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<UIScreen>(), s => s.GetType().Name == aPopup);
		Assert.Equal(EScene.ShieldScanner, NavigationTests.Screens.CurrentLevel);
		Assert.Equal(aEnergy, Powers.ScanEnergy, 2);
		if (lPower != null) Assert.Equal(aStars, Powers.GetProgression(lPower.PowerID).StarCount);
		// Its Back, with no power scanned or with one refused, returns to the main menu with the code reader stopped.
		NavigationTests.Tap("Back", 2f);
		Assert.NotNull(NavigationTests.Shown<MainMenuUI>());
		Assert.False(QRCodeHandler.IsCodeReaderActive);
	}

	[Fact]
	public void ShieldSeenWhileARefusalIsShownIsScannedOnceItCloses()
	{
		StartWithFirstPowerOnly();
		Powers.ScanEnergy = 3f;
		OpenScanner();
		PresentShield(PLAIN_BORDER);
		Assert.True(RunUntil(() => NavigationTests.Shown<PlainShieldScanPopup>() != null, 5f));
		// The scanner refuses a second shield while the popup is up, and keeps it for when it closes.
		PresentShield(THUNDERSHOCK_BORDER);
		ContourMarkerTrackerBehaviour.FindTracker().Lose(PLAIN_BORDER);
		Assert.True(Program.Tap("OK"));
		AssertPowerCollectionOpensWith(EPower.THUNDERSHOCK);
		Assert.True(Powers.IsPowerUnlocked(EPower.THUNDERSHOCK));
	}

	// Refill rates by whole units held: 30, 45, 60, 90, 120 minutes a unit; the cap at team level 1 is 4.
	[Theory]
	[InlineData(0f, 15.004, 0.5f)]
	[InlineData(1f, 75.004, 2.5f)]
	[InlineData(1.25f, 3000.004, 4f)]
	public void EnergyRefillsUnitByUnitAtItsRateUpToTheCap(float aEnergy, double aMinutesAgo, float aExpected)
	{
		NavigationTests.Launch();
		Powers.RestoreData(aEnergy, UnbiasedTime.Instance.Now().AddMinutes(-aMinutesAgo));
		Assert.Equal(aExpected, Powers.ScanEnergy, 2);
	}
}

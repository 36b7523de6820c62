/*
 * Tests the launcher's boot path against the server fixture: routing to a host, loading the app
 * config, the access-code gate and the asset bundle check. LoadConfig is the shared entry point,
 * also used by other test classes. It writes the host file, creates the launcher managers, waits
 * for Where2GoManager to resolve its asset server, and only then loads the app config, waiting for
 * its loaded event. RunRoutine drives a manager coroutine to its end frame by frame. The crash
 * reporter's record is static, so each test starts by clearing it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FrimaEngine;
using UnityEngine;
using Xunit;

public class BootTests : GameTest, IClassFixture<ServerFixture>
{
	/// <summary>
	/// Used as the host wherever a request is meant to fail: the down-server cases route the config
	/// load here.
	/// </summary>
	internal const string SERVER_DOWN = "http://127.0.0.1:1";
	readonly ServerFixture mServer;

	public BootTests(ServerFixture aServer)
	{
		mServer = aServer;
		// Entries is static and shared by every test; clearing it keeps the Contains checks to
		// this test's own entries.
		Crittercism.CrittercismRecord.Entries.Clear();
	}

	/// <summary>Creates the config managers of the launcher scene, routes them to aHost and loads the app config as Starter does.</summary>
	internal static void LoadConfig(string aPersistentPath, string aHost, Action aOnLoaded = null)
	{
		// The host file must exist before LoadWhere2GoData runs, since that call reads the host
		// from it.
		Directory.CreateDirectory(Path.Combine(aPersistentPath, "Resources", "Configs"));
		File.WriteAllText(Path.Combine(aPersistentPath, "Resources", "Configs", "where2go.json"), "{\"host\":\"" + aHost + "\"}");
		foreach (string lName in new[] { "ApplicationManager", "Where2GoManager", "AssetBundleManager", "PopupManagerGame", "ScreenManager" })
		{
			UnityEngine.Object.Instantiate(Resources.Load("Launcher/" + lName));
		}
		MonoSingleton<Where2GoManager>.Instance.LoadWhere2GoData();
		// The app config load starts only after Where2GoManager reports IsAssetServerGet.
		Assert.True(RunUntil(() => MonoSingleton<Where2GoManager>.Instance.IsAssetServerGet));
		bool lLoaded = false;
		Action lHandler = null;
		// The handler removes itself on its first call, so a later LoadAppConfig (as the analytics
		// test makes) neither runs aOnLoaded again nor sets this finished call's flag.
		lHandler = () => { MonoSingleton<ApplicationManager>.Instance.OnAppConfigLoaded -= lHandler; if (aOnLoaded != null) aOnLoaded(); lLoaded = true; };
		MonoSingleton<ApplicationManager>.Instance.OnAppConfigLoaded += lHandler;
		MonoSingleton<ApplicationManager>.Instance.LoadAppConfig();
		Assert.True(RunUntil(() => lLoaded));
	}

	/// <summary>
	/// Stop condition for the boot: the access-code screen exists and both its confirm button and
	/// its password field are active in the hierarchy.
	/// </summary>
	static bool GateReady()
	{
		KeyCodeScreen lGate = UnityEngine.Object.FindObjectOfType<KeyCodeScreen>();
		return lGate != null && lGate.m_Button.gameObject.activeInHierarchy && lGate.m_PasswordInputField.gameObject.activeInHierarchy;
	}

	// The start stops at the access-code screen: no splash; a wrong code shows the message and keeps the gate, an edit hides it.
	[Fact]
	public void StartStopsAtTheAccessCodeScreen()
	{
		List<string> lShown = new List<string>();
		Action<RData, UIScreen> lOnShown = (aData, aScreen) => lShown.Add(aScreen.name);
		// OnScreenLoaded is static; the finally block removes this handler so later tests do not
		// add to this list.
		ScreenManager.OnScreenLoaded += lOnShown;
		try
		{
			Program.Boot(mPersistentPath, mServer.Url);
			Assert.True(RunUntil(GateReady, 60f));
			Assert.Equal("1.4.2", MonoSingleton<ApplicationManager>.Instance.GameVersion);
			Assert.Contains(mServer.Url + "/api", File.ReadAllText(Path.Combine(mPersistentPath, "Resources", "Configs", "appconfig.json")));
			Assert.Equal(mServer.Url + "/api", MonoSingleton<Where2GoManager>.Instance.GameServerURL);
			Assert.Equal(1, ResourcesLoader.Instance.AssetBundleVersion);
			Assert.False(MonoSingleton<AssetBundleManager>.Instance.m_HasAssetBundleError);
			// A missing FrimaLogo gives IndexOf -1, which the first check rejects; the logo must
			// also come before the confirmation screen.
			Assert.True(lShown.IndexOf("FrimaLogo(Clone)") >= 0 && lShown.IndexOf("FrimaLogo(Clone)") < lShown.IndexOf("KeyCodeConfirmation(Clone)"));
			Assert.Contains("Breadcrumb Save Game Creating new save game.", Crittercism.CrittercismRecord.Entries);
			Assert.True(RunUntil(() => !ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.FrimaLogo].m_Screen)));
			Run(0.1f);
			Assert.Equal("AssetBundleVersion: 1", UnityEngine.Object.FindObjectOfType<GameVersionOverlay>().m_AssetBundleVersion.text);
			// The weekly reset, asked for once the save is loaded, makes a weekly boss due.
			Assert.True(RunUntil(() => MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.IsNeedToSpawnNewWeeklyBoss(), 10f));
			Assert.Contains("GameVersion(Clone)", lShown);
			Assert.Contains("Flurry analytics initialization completed!", File.ReadAllText(Path.Combine(mPersistentPath, "Resources", "LegoNex.log")));

			KeyCodeScreen lGate = NavigationTests.Shown<KeyCodeScreen>();
			Assert.True(Program.Type("wrong code"));
			NavigationTests.Tap("Confirm");
			Assert.True(lGate.WrongPasswordText.gameObject.activeSelf);
			Assert.True(lGate.m_Button.interactable);
			Assert.Null(NavigationTests.Shown<SplashScreen>());
			Assert.DoesNotContain("SplashScreen(Clone)", lShown);
			Assert.True(Program.Type("wrong code x"));
			Assert.False(lGate.WrongPasswordText.gameObject.activeSelf);
		}
		finally
		{
			ScreenManager.OnScreenLoaded -= lOnShown;
		}
	}

	// Server down, or its config cut short (not cached): the cached config if any, else the one bundled with the app (its game server is the default port).
	[Theory]
	[InlineData(true, false, "http://cached.example/api")]
	[InlineData(false, false, "http://127.0.0.1:8642/api")]
	[InlineData(true, true, "http://cached.example/api")]
	[InlineData(false, true, "http://127.0.0.1:8642/api")]
	public void AppConfigFallsBackWhenTheServerIsDown(bool aCached, bool aTruncated, string aGameServer)
	{
		if (aCached)
		{
			Directory.CreateDirectory(Path.Combine(mPersistentPath, "Resources", "Configs"));
			File.WriteAllText(Path.Combine(mPersistentPath, "Resources", "Configs", "appconfig.json"),
				File.ReadAllText(Path.Combine(AssetStandIn.Root, "Configs", "OfflineAppConfig.txt")).Replace("http://127.0.0.1:8642", "http://cached.example"));
		}
		// aTruncated routes to the fixture's cut-short config, otherwise to the down host. For
		// example, (false, true) has no cached file and expects the bundled config's game server.
		LoadConfig(mPersistentPath, aTruncated ? mServer.Url + "/truncated" : SERVER_DOWN);
		Assert.Equal(aGameServer, MonoSingleton<Where2GoManager>.Instance.GameServerURL);
		// The file exists afterwards only when the test wrote it, so a failed or cut-short load
		// leaves no file behind.
		Assert.Equal(aCached, File.Exists(Path.Combine(mPersistentPath, "Resources", "Configs", "appconfig.json")));
	}

	// Offline with no bundles installed (version 0, below the minimum 1): error popup and flag; bundles installed before, or online: none.
	[Theory]
	[InlineData(false, false, true)]
	[InlineData(true, false, false)]
	[InlineData(false, true, false)]
	public void BundleCheckNeedsInstalledBundlesOfTheMinimumVersion(bool aOnline, bool aInstalledBefore, bool aError)
	{
		if (aInstalledBefore)
		{
			LoadConfig(mPersistentPath, mServer.Url);
			RunRoutine(MonoSingleton<AssetBundleManager>.Instance.CheckAssetBundleUpdate());
			// The second LoadConfig creates the launcher managers again. The persistent path is
			// left as it is, so the second check finds what the first one installed.
			PlayerLoopStandIn.Reset();
		}
		LoadConfig(mPersistentPath, aOnline ? mServer.Url : SERVER_DOWN);
		RunRoutine(MonoSingleton<AssetBundleManager>.Instance.CheckAssetBundleUpdate());
		Assert.Equal(aError, MonoSingleton<AssetBundleManager>.Instance.m_HasAssetBundleError);
		Run(0.2f);
		GenericPopupInfo lPopup = UnityEngine.Object.FindObjectOfType<GenericPopupInfo>();
		Assert.Equal(aError, lPopup != null && lPopup.Title.text == I2.Loc.LocalizationManager.GetTermTranslation("Error/AssetBundleUpdate/Title"));
		// The version stays 0 in the error case and is 1 once bundles are installed or fetched
		// online.
		Assert.Equal(aError ? 0 : 1, ResourcesLoader.Instance.AssetBundleVersion);
	}

	/// <summary>
	/// Starts the routine on AssetBundleManager, with Wrap raising the flag after it, and advances
	/// frames until the flag is set.
	/// </summary>
	static void RunRoutine(System.Collections.IEnumerator aRoutine)
	{
		bool lDone = false;
		MonoBehaviour lRunner = MonoSingleton<AssetBundleManager>.Instance;
		lRunner.StartCoroutine(Wrap(lRunner, aRoutine, () => lDone = true));
		Assert.True(RunUntil(() => lDone));
	}

	static System.Collections.IEnumerator Wrap(MonoBehaviour aRunner, System.Collections.IEnumerator aRoutine, Action aDone)
	{
		// Yielding the nested coroutine resumes here only after aRoutine has finished, so aDone
		// marks its real end.
		yield return aRunner.StartCoroutine(aRoutine);
		aDone();
	}
}

using System.IO;
using System.Linq;
using FrimaEngine;
using UnityEngine;
using Xunit;

public class NavigationTests : GameTest, IClassFixture<ServerFixture>
{
	readonly ServerFixture mServer;

	public NavigationTests(ServerFixture aServer) { mServer = aServer; }

	/// <summary>The launcher scene's managers and the design and power data, as the boot leaves them before the title screens.</summary>
	internal static Starter Launch(string aAssetHost = null)
	{
		if (aAssetHost != null)
		{
			Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Resources", "Configs"));
			File.WriteAllText(Path.Combine(Application.persistentDataPath, "Resources", "Configs", "where2go.json"), "{\"host\":\"" + aAssetHost + "\"}");
		}
		foreach (string lFile in Directory.GetFiles(Path.Combine(AssetStandIn.Root, "Launcher"), "*.json").OrderBy(f => f, System.StringComparer.Ordinal))
		{
			string lName = Path.GetFileNameWithoutExtension(lFile);
			if (lName != "ManagerLauncher") Object.Instantiate(Resources.Load("Launcher/" + lName));
		}
		foreach (string lBundle in new[] { "DailyBonus", "Item", "Loot", "Mission", "Progression", "RandomBattle", "Zone", "../Power/Design/Data" })
		{
			string lFolder = Path.GetFullPath(Path.Combine(System.AppContext.BaseDirectory, "AssetBundles", "V1", "DesignBalancing", lBundle));
			if (Directory.Exists(lFolder)) AssetStandIn.AddBundleRoot(lFolder);
		}
		// Every server the code talks to is the asset host (or none), as the app config sets them.
		string lHost = aAssetHost ?? "http://127.0.0.1:1";
		MonoSingleton<Where2GoManager>.Instance.UpdateGameServerAndLegoIdServerUrlFromConfig(new ApplicationManager.Configuration { m_GameServerURL = lHost + "/api", m_LegoIdServerURL = lHost + "/id" });
		MonoSingleton<ProgressionManager>.Instance.InitProgression();
		Starter lStarter = new GameObject("Starter").AddComponent<Starter>();
		lStarter.enabled = false;
		lStarter.StartCoroutine("LoadPowerData");
		Run(0.1f);
		if (aAssetHost != null)
		{
			MonoSingleton<Where2GoManager>.Instance.LoadWhere2GoData();
			Assert.True(RunUntil(() => MonoSingleton<Where2GoManager>.Instance.IsAssetServerGet));
		}
		return lStarter;
	}

	internal static UnityScreenManagerGame Screens { get { return MonoSingleton<UnityScreenManagerGame>.Instance; } }

	internal static T Shown<T>() where T : Object { return Object.FindObjectOfType<T>(); }

	/// <summary>Presses the active button of that name, as the host's tap does, then lets the game run.</summary>
	internal static void Tap(string aName, float aSeconds = 1.5f)
	{
		Assert.True(Program.Tap(aName), "no active button " + aName);
		Run(aSeconds);
	}

	internal static void Key(KeyCode aKey)
	{
		InputStandIn.PressKey(aKey);
		Run(0.5f);
	}

	/// <summary>The main menu level and screen, opened as the splash screen opens them.</summary>
	internal static void OpenMainMenu(string aAssetHost = null)
	{
		Launch(aAssetHost);
		Screens.ChangeLevel(EScene.MainMenu, true, new ScreenInfo(EScreen.MainMenu), true, true, true);
		Run(2f);
		Assert.NotNull(Shown<MainMenuUI>());
	}

	/// <summary>A player whose tutorial is done starts the game: the splash's Play opens the main menu.</summary>
	void PlayToMainMenu()
	{
		TutorialTests.BootToSplashWithTutorialDone(mPersistentPath, mServer.Url);
		Tap("Play");
		Assert.True(RunUntil(() => Screens.CurrentLevel == EScene.MainMenu && Shown<MainMenuUI>() != null, 10f));
		Assert.Null(Shown<SplashScreen>());
	}

	[Fact]
	public void MainMenuButtonsChangeScreenLevelAndGoBack()
	{
		PlayToMainMenu();
		GarageTests.BuildGarageOnLoad();

		Tap("Options");
		Assert.NotNull(Shown<OptionsScreen>());
		Assert.Null(Shown<MainMenuUI>());
		Tap("Back");
		Assert.NotNull(Shown<MainMenuUI>());

		Tap("FortrexButton");
		Assert.False(Program.Tap("FortrexButton"));
		Tap("Garage");
		Assert.Equal(EScene.Garage, Screens.CurrentLevel);
		Assert.Equal("Garage", Application.loadedLevelName);
		Assert.Null(Shown<MainMenuUI>());

		// The garage level was entered from the main menu level: its Back returns there with its screen.
		Assert.True(RunUntil(() => Shown<GarageScreen>() != null, 5f));
		Tap("Back", 2f);
		Assert.Equal(EScene.MainMenu, Screens.CurrentLevel);
		Assert.NotNull(Shown<MainMenuUI>());

		Tap("Play");
		Assert.Equal(EScene.WorldMap, Screens.CurrentLevel);
		Assert.Equal("WorldMap", Application.loadedLevelName);
	}

	[Fact]
	public void GoBackFollowsTheStackOrFallsBackToTheWorldMap()
	{
		Launch();
		Screens.ChangeLevel(EScene.Garage, true, null, false);
		Run(2f);

		Screens.GoBack();
		Run(2f);
		Assert.Equal(EScene.WorldMap, Screens.CurrentLevel);
		Assert.Equal(EScene.WorldMap.ToString(), Application.loadedLevelName);
	}

	[Fact]
	public void BackReopensTheStackedScreensInTurn()
	{
		PlayToMainMenu();
		Tap("Options");
		Tap("Credits");
		Assert.NotNull(Shown<CreditsScreen>());

		Key(KeyCode.Escape);
		Assert.NotNull(Shown<OptionsScreen>());
		Assert.Null(Shown<CreditsScreen>());

		Tap("Back");
		Assert.NotNull(Shown<MainMenuUI>());
		Assert.Null(Shown<OptionsScreen>());
	}

	[Fact]
	public void SplashBackAsksToQuitAndQuits()
	{
		Launch();
		Screens.ShowWidgetScreen(EScreen.SplashScreen);
		Run(0.5f);
		Shown<SplashScreen>().ActivateButtons(true);

		Key(KeyCode.Escape);
		GenericPopupInfo lPopup = Shown<GenericPopupInfo>();
		Assert.Equal("Do you want to quit the game?", lPopup.Description.text);
		Assert.False(PlayerLoopStandIn.QuitRequested);

		Tap("OK");
		Assert.True(PlayerLoopStandIn.QuitRequested);
	}
}

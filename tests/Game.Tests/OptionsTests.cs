/*
 * These tests boot the game against the shared test server and check that option choices are kept.
 * Language and music volume are set through the options screens, then read back after Restart
 * boots a fresh world up to the access-code screen. The quality picked in the drop-down is read
 * back after the player loop is reset. The encyclopedia is opened from the Fortrex menu and left
 * with Back. Both Restart and Dispose force en-US, so a test that switches to French does not leak
 * it into the next test.
 */
using System.Linq;
using FrimaEngine;
using I2.Loc;
using UnityEngine;
using Xunit;
using static NavigationTests;

public class OptionsTests : GameTest, IClassFixture<ServerFixture>
{
	readonly ServerFixture mServer;

	public OptionsTests(ServerFixture aServer) { mServer = aServer; }

	public override void Dispose()
	{
		LocalizationManager.CurrentLanguageCode = "en-US";
		base.Dispose();
	}

	/// <summary>A new start of the game on the same device, its servers reachable: a fresh world booted as the host boots it, up to the access-code screen.</summary>
	void Restart()
	{
		// The world is rebuilt before booting, so the restarted game only knows what was written
		// under mPersistentPath.
		NewWorld();
		LocalizationManager.CurrentLanguageCode = "en-US";
		Program.Boot(mPersistentPath, mServer.Url);
		Assert.True(RunUntil(() => Shown<KeyCodeScreen>() != null, 60f));
	}

	[Theory]
	[InlineData(true, "fr")]
	[InlineData(false, "en-US")]
	public void LanguageAndVolumesChosenInOptionsAreSavedAndKept(bool aServerUp, string aExpected)
	{
		// When the server is down, the host is a loopback address on port 1, which refuses
		// connections.
		string lHost = aServerUp ? mServer.Url : "http://127.0.0.1:1";
		OpenMainMenu(lHost);
		// Leaving the language screen checks the video cache: here no video is to be cached (that job has its own tests).
		MonoSingleton<VideoCachingManager>.Instance.m_CachingDataList = new VideoCachingData[0];
		Tap("Options");
		OptionsScreen lOptions = Shown<OptionsScreen>();
		lOptions.MusicSlider.value = 0.25f;
		Assert.Equal(0.25f, OptionsManager.Instance.Options.MusicVolume);

		Tap("Languages");
		Transform lLanguages = Shown<LanguagesScreen>().transform;
		// Of the four languages listed, only German's button is active.
		Assert.Equal(new[] { true, false, false, false }, new[] { "German", "Japanese", "Korean", "Chinese" }.Select(n => lLanguages.Find(n).gameObject.activeSelf));
		Tap("French");
		Assert.Equal("fr", LocalizationManager.CurrentLanguageCode);
		int lChanged = 0;
		// The handler is added after French is tapped, so it counts only a change made on leaving
		// the screen: one with the server up, none with it down.
		OptionsManager.Instance.OnLanguageChangedEvent += () => lChanged++;
		// A zero wait here lets the RunUntil below watch the return to options.
		Tap("Back", 0f);
		Assert.True(RunUntil(() => Shown<OptionsScreen>() != null, 20f));
		Assert.Equal(aExpected, LocalizationManager.CurrentLanguageCode);
		Assert.Equal(aServerUp ? 1 : 0, lChanged);
		// Without the server the choice falls back to en-US, and an update error popup is shown.
		if (!aServerUp) Assert.Equal("Update error", Shown<GenericPopupInfo>().Title.text);

		Restart();
		Assert.Equal(aExpected, LocalizationManager.CurrentLanguageCode);
		Assert.Equal(0.25f, OptionsManager.Instance.Options.MusicVolume);
		// The translated term shows which language's terms were loaded after the restart.
		Assert.Equal(aServerUp ? "Quitter" : "Quit", LocalizationManager.GetTermTranslation("QuitGame/Title"));
	}

	[Fact]
	public void QualityChosenInTheDropDownIsKeptInPlayerPrefs()
	{
		OpenMainMenu();
		Tap("Options");
		// Mid cannot be tapped until the drop-down is opened.
		Assert.False(Program.Tap("Mid"));
		Tap("QualityDropDown");
		Tap("Mid");
		Assert.Equal(EQualitySettings.Mid, MonoSingleton<QualityManagerNex>.Instance.GetQuality());

		PlayerLoopStandIn.Reset();
		MonoSingleton<QualityManagerNex>.Instance.SetupInitialQuality();
		Assert.Equal(EQualitySettings.Mid, MonoSingleton<QualityManagerNex>.Instance.GetQuality());
		// The test expects Mid to map to Unity quality level 2.
		Assert.Equal(2, UnityEngine.QualitySettings.GetQualityLevel());
	}

	[Fact]
	public void EncyclopediaOpensFromTheFortrexMenuAndGoesBack()
	{
		OpenMainMenu();
		// Scenes are empty: the encyclopedia scene's manager is put there when it loads.
		PlayerLoopStandIn.LevelLoaded += aLevel => { if (aLevel == "Encyclopedia") new GameObject("EncylopediaManager").AddComponent<EncylopediaManager>(); };
		Tap("FortrexButton");
		Tap("Encyclopedia", 2f);
		Assert.Equal(EScene.Encyclopedia, Screens.CurrentLevel);
		Assert.NotNull(Shown<EncyclopediaScreen>());

		Tap("Back", 2f);
		Assert.Equal(EScene.MainMenu, Screens.CurrentLevel);
		Assert.Null(Shown<EncyclopediaScreen>());
		Assert.NotNull(Shown<MainMenuUI>());
	}
}

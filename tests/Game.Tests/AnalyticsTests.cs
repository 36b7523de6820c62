// The game is built with these symbols (Game.csproj); calls to its [Conditional] methods need them here too.
#define ENABLE_ANALYTICS
#define ENABLE_CRITTERCISM
using System.IO;
using Analytics;
using FrimaEngine;
using Xunit;

public class AnalyticsTests : GameTest, IClassFixture<ServerFixture>
{
	readonly ServerFixture mServer;

	public AnalyticsTests(ServerFixture aServer)
	{
		mServer = aServer;
		Crittercism.CrittercismRecord.Entries.Clear();
	}

	// Job 32: the session starts with the config's key, a screen and a battle pause send their events.
	[Fact]
	public void SessionScreenAndBattleEventsReachTheAnalyticsService()
	{
		BootTests.LoadConfig(mPersistentPath, mServer.Url, () => FrimaEngine.MonoSingleton<AnalyticsManager>.Instance.CompleteInitialization());
		Flurry lFlurry = Analytics.MonoSingleton<Flurry>.Instance;
		Assert.Equal("local-analytics-android", lFlurry.SessionApiKey);
		Assert.Equal("1.4.2", lFlurry.AppVersion);

		FrimaEngine.MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.SplashScreen);
		Run(0.2f);
		Assert.Contains(lFlurry.Events, e => e.Kind == "Begin" && e.Name == "SplashScreen");

		AnalyticsManager.BattleAnalytics.PauseBattle();
		Run(0.5f);
		AnalyticsManager.BattleAnalytics.UnpauseBattle();
		Flurry.Record lPause = lFlurry.Events.FindLast(e => e.Name == "Pause");
		Assert.Equal("End", lPause.Kind);
		Assert.Equal("1", lPause.Parameters["Session ID"]);
		Assert.True(float.Parse(lPause.Parameters["Duration"]) > 0f);
	}

	// Job 33: the config transaction ends with a listener and fails without one (the log file: BootTests).
	[Fact]
	public void ConfigTransactionEndsWithAListenerAndFailsWithout()
	{
		BootTests.LoadConfig(mPersistentPath, mServer.Url, () => FrimaEngine.MonoSingleton<CrittercismManager>.Instance.CompleteInitialization());
		Assert.Contains("Init local-crashes-android", Crittercism.CrittercismRecord.Entries);
		Assert.Contains("End GameAppConfig", Crittercism.CrittercismRecord.Entries);

		File.WriteAllText(Path.Combine(mPersistentPath, "Resources", "Configs", "where2go.json"), "{\"host\":\"" + BootTests.SERVER_DOWN + "\"}");
		FrimaEngine.MonoSingleton<Where2GoManager>.Instance.LoadWhere2GoData();
		Run(0.1f);
		FrimaEngine.MonoSingleton<ApplicationManager>.Instance.LoadAppConfig();
		Assert.True(RunUntil(() => Crittercism.CrittercismRecord.Entries.Contains("Fail GameAppConfig")));
		Assert.Contains("Breadcrumb GameAppConfig LoadCachedAppConfig", Crittercism.CrittercismRecord.Entries);
	}
}

// The game is built with these symbols (Game.csproj); calls to its [Conditional] methods need them here too.
#define ENABLE_ANALYTICS
#define ENABLE_CRITTERCISM
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Analytics;
using FrimaEngine;
using UnityEngine;
using Xunit;

public class AnalyticsTests : GameTest, IClassFixture<ServerFixture>
{
	readonly ServerFixture mServer;

	public AnalyticsTests(ServerFixture aServer)
	{
		mServer = aServer;
		Crittercism.CrittercismRecord.Entries.Clear();
	}

	// The boot starts the session with the config's key and a screen sends its event; a battle fought by taps (a swap,
	// a hit taken, a power cast, a pause through the HUD, enemies knocked out) reports what happened in it when it ends.
	[Fact]
	public void SessionScreenAndBattleEventsReachTheAnalyticsService()
	{
		TutorialTests.BootToSplash(mPersistentPath, mServer.Url);
		Flurry lFlurry = Analytics.MonoSingleton<Flurry>.Instance;
		Assert.Equal("local-analytics-android", lFlurry.SessionApiKey);
		Assert.Equal("1.4.2", lFlurry.AppVersion);
		Assert.Contains(lFlurry.Events, e => e.Kind == "Begin" && e.Name == "SplashScreen");

		FrimaEngine.MonoSingleton<InventoryManager>.Instance.SetPowerAtIndex(0, EPower.TARGET_BLASTER);
		BattleTests.StartBattle(BattleTests.Mission("Mission01"), EKnightType.Lance, false);
		CombatManager lCombat = BattleTests.Combat;
		Assert.True(RunUntil(() => Program.Tap("SwitchKnights"), 10f));
		Assert.True(RunUntil(() => lCombat.GetControlledKnight().GetKnightType() == EKnightType.Lance && lCombat.GetControlledKnight().IsListeningInput, 10f));
		KnightController lLance = lCombat.GetControlledKnight();
		BattleTests.EnterZone(0);
		// An enemy's swing lands (its animation's event).
		Assert.True(RunUntil(() =>
		{
			BattleTests.LandEnemySwings();
			return lLance.HP < lLance.MaxHP;
		}, 10f));
		// The knight's swings charge the slot, which casts its power (the cast animation's events).
		CombatPowerUI lSlot = Object.FindObjectOfType<CombatPowerHUD>().PowerUI[0];
		Assert.True(RunUntil(() => { BattleTests.TapNearestEnemy(); return lSlot.PowerReadyState.activeSelf; }, 30f));
		Assert.True(Program.Tap("Slot0"));
		Run(0.5f);
		lLance.SendMessage("OnPowerActivate");
		Run(0.5f);
		lLance.SendMessage("OnPowerHit");
		Assert.True(RunUntil(() => Program.Tap("Pause"), 20f));
		Run(0.5f);
		Assert.True(Program.Tap("Resume"));
		BattleTests.FightZone();
		BattleTests.OpenLastChest();
		BattleTests.TapThroughEndEvent();

		Flurry.Record lPause = lFlurry.Events.FindLast(e => e.Name == "Pause");
		Assert.Equal("End", lPause.Kind);
		Assert.True(float.Parse(lPause.Parameters["Duration"]) > 0f);
		Dictionary<string, string> lBattle = lFlurry.Events.Find(e => e.Name == "Battle").Parameters;
		Assert.Equal((lLance.MaxHP - lLance.HP).ToString(), lBattle["Health Lost"]);
		Assert.True(float.Parse(lBattle["Total Time Spent In Pause Menu"]) > 0f);
		Dictionary<string, string> lKnights = lFlurry.Events.Find(e => e.Name == "KnightUsedInBattle").Parameters;
		Assert.Equal(new[] { "Clay", "1", "Lance", "1" }, new[] { lKnights["Knight ID 1"], lKnights["Knight 1 Number Of Time Used"], lKnights["Knight ID 2"], lKnights["Knight 2 Number Of Time Used"] });
		Dictionary<string, string> lPowers = lFlurry.Events.Find(e => e.Name == "PowerUsedInBattle").Parameters;
		Assert.Equal("TARGET_BLASTER", lPowers["Power ID 1"]);
		Assert.Equal("1", lPowers["1 Amount Of Times Used"]);
		// Each enemy knocked out counts once, as the crash reporter's breadcrumbs saw them fall.
		Dictionary<string, string> lKills = lFlurry.Events.Find(e => e.Name == "MonstersKilled").Parameters;
		Dictionary<string, int> lCounted = new Dictionary<string, int>();
		for (int i = 0; lKills.ContainsKey("Monster Id " + i); i++) lCounted[lKills["Monster Id " + i]] = int.Parse(lKills["Kill Count " + i]);
		Dictionary<string, int> lFallen = Crittercism.CrittercismRecord.Entries.Where(e => e.StartsWith("Breadcrumb Enemy Died ")).GroupBy(e => e.Substring(22)).ToDictionary(g => g.Key, g => g.Count());
		Assert.NotEmpty(lFallen);
		Assert.Equal(lFallen.OrderBy(p => p.Key), lCounted.OrderBy(p => p.Key));
	}

	// The config transaction ends with a listener and fails without one (the log file: BootTests).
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

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using FrimaEngine;
using UnityEngine;
using Xunit;

public class LeaderboardTests : GameTest, IClassFixture<ServerFixture>
{
	readonly ServerFixture mServer;

	public LeaderboardTests(ServerFixture aServer) { mServer = aServer; }

	/// <summary>Another player's boss time, posted before straight to the server.</summary>
	internal static void PostOtherPlayer(string aServerUrl, string aUser, int aScore)
	{
		HttpClient lClient = new HttpClient();
		string lToken = JsonDocument.Parse(lClient.GetStringAsync(aServerUrl + "/id/token/local.json?user=" + aUser).Result).RootElement.GetProperty("Token").GetString();
		lClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + lToken);
		lClient.PostAsync(aServerUrl + "/api/leaderboard", new StringContent("{\"score\":" + aScore + ",\"bossId\":0}", Encoding.ASCII)).Result.EnsureSuccessStatusCode();
	}

	/// <summary>The popup that the world map HUD's Leaderboard opens, once it has loaded its list.</summary>
	internal static LeaderboardPopup ShownLeaderboard()
	{
		LeaderboardPopup lPopup = null;
		Assert.True(RunUntil(() => (lPopup = UnityEngine.Object.FindObjectOfType<LeaderboardPopup>()) != null, 5f));
		Assert.True(RunUntil(() => !lPopup.m_LoadingBox.activeSelf, 10f));
		Run(0.2f);
		return lPopup;
	}

	[Theory]
	[InlineData(false, true, "", "Leaderboard/NetworkError")]
	[InlineData(true, false, "/api", "Leaderboard/NoToken")]
	[InlineData(true, true, "/api/missing", "Leaderboard/NoResult")]
	public void LeaderboardErrorsShowTheirMessage(bool aServerUp, bool aSignIn, string aGameServerPath, string aExpectedTerm)
	{
		LaunchManagers();
		LegoIdManager lLegoId = SignInTests.StartLegoId(mServer.Url);
		Assert.True(SignInTests.InitializeLegoId(lLegoId));
		if (aSignIn)
		{
			LEGOSDKFacade.Instance.StandInSignIn("Dee");
			Assert.True(RunUntil(() => lLegoId.Token != string.Empty, 10f));
		}
		string lIdServer = aServerUp ? mServer.Url + "/id" : "http://127.0.0.1:9/id";
		MonoSingleton<Where2GoManager>.Instance.UpdateGameServerAndLegoIdServerUrlFromConfig(new ApplicationManager.Configuration { m_GameServerURL = mServer.Url + aGameServerPath, m_LegoIdServerURL = lIdServer });

		WorldMapTests.BuildMap(EZone.Onboarding, null);
		NavigationTests.Tap("Leaderboard");
		LeaderboardPopup lPopup = ShownLeaderboard();
		Assert.True(lPopup.m_MessageBox.activeSelf);
		Assert.Equal(I2.Loc.LocalizationManager.GetTermTranslation(aExpectedTerm), lPopup.m_MessageBoxLabel.text);
	}

	// The world map sets out the weekly boss once two bosses are beaten in play, chosen among them: the shipped boss
	// missions' Jestro and Beast Master. The boot asks the game server for the weekly reset once it has loaded the save
	// (Starter.LaunchGame); each win goes back to the world map, whose scene objects are built as it loads.
	[Theory]
	[InlineData(1)]
	[InlineData(2)]
	public void WeeklyBossIsChosenAmongBeatenOnceTwoAreBeaten(int aBossMissions)
	{
		TutorialTests.BootToSplash(mPersistentPath, mServer.Url);
		BossProgressionManager lBosses = MonoSingleton<ProgressionManager>.Instance.BossProgressionManager;
		Assert.True(RunUntil(() => lBosses.IsNeedToSpawnNewWeeklyBoss(), 10f));
		WorldZone lZone = null;
		PlayerLoopStandIn.LevelLoaded += aLevel => { if (aLevel == EScene.WorldMap.ToString()) lZone = WorldMapTests.BuildMapObjects(EZone.Onboarding, null); };
		List<EEnemy> lBeaten = new List<EEnemy>();
		foreach (string lPath in new[] { "Battle/Mission02", "WorldMap/Mission04" }.Take(aBossMissions))
		{
			MissionData lMission = new RData(lPath, null, typeof(MissionData)).target as MissionData;
			BattleTests.WinTwoZoneMission(lMission);
			lZone = null;
			Assert.True(RunUntil(() => Program.Tap("Next"), 20f));
			Assert.True(RunUntil(() => Program.Tap("BigWorldMap"), 20f));
			Assert.True(RunUntil(() => lZone != null, 20f));
			Run(0.5f);
			lBeaten.Add(lMission.MinibossEnemyType);
		}

		CombatCube lWeekly = lZone.m_SpawnManager.WeeklyBattleSpawnPoint;
		Assert.Equal(lBeaten, lBosses.BeatenBosses);
		Assert.Equal(aBossMissions >= 2, lWeekly.gameObject.activeSelf);
		Assert.Equal(aBossMissions >= 2, lBeaten.Contains(lWeekly.FightData.m_CombatZoneConfigList[0].m_InitialEnemyList[0]));
		Assert.Equal(aBossMissions < 2, lBosses.IsNeedToSpawnNewWeeklyBoss());
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using FrimaEngine;
using UnityEngine;
using Xunit;

public class LeaderboardTests : ProgressionGameTest, IClassFixture<ServerFixture>
{
	readonly ServerFixture mServer;

	public LeaderboardTests(ServerFixture aServer) { mServer = aServer; }

	/// <summary>Another player's time posted before, straight to the server.</summary>
	void PostOtherPlayer(string aUser, int aScore)
	{
		HttpClient lClient = new HttpClient();
		string lToken = JsonDocument.Parse(lClient.GetStringAsync(mServer.Url + "/id/token/local.json?user=" + aUser).Result).RootElement.GetProperty("Token").GetString();
		lClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + lToken);
		lClient.PostAsync(mServer.Url + "/api/leaderboard", new StringContent("{\"score\":" + aScore + ",\"bossId\":0}", Encoding.ASCII)).Result.EnsureSuccessStatusCode();
	}

	/// <summary>CloudServices.PostScore as a knocked-out boss calls it (EnemyController.GoKO).</summary>
	static EAsyncResult PostBossTime(string aToken, int aMilliseconds)
	{
		Type lType = typeof(LegoIdManager).Assembly.GetType("CloudServices");
		EAsyncResult? lResult = null;
		lType.GetMethod("PostScore").Invoke(lType.GetProperty("Instance").GetValue(null), new object[] { aToken, 0,
			new ScoreEntry { m_Score = aMilliseconds, m_Powers = new[] { (EPower)3 } }, (Action<EAsyncResult>)(r => lResult = r) });
		RunUntil(() => lResult != null, 10f);
		return lResult.Value;
	}

	static LeaderboardPopup ShowLeaderboard()
	{
		WorldMapTests.BuildMap(EZone.Onboarding, null);
		NavigationTests.Tap("Leaderboard");
		RunUntil(() => UnityEngine.Object.FindObjectOfType<LeaderboardPopup>() != null, 5f);
		LeaderboardPopup lPopup = UnityEngine.Object.FindObjectOfType<LeaderboardPopup>();
		RunUntil(() => !lPopup.m_LoadingBox.activeSelf, 10f);
		Run(0.2f);
		return lPopup;
	}

	[Fact]
	public void SignedInBossTimeIsListedInRank()
	{
		string lAnn = "Ann" + Guid.NewGuid().ToString("N").Substring(0, 6);
		PostOtherPlayer("Bob", 50000);
		PostOtherPlayer("Cyd", 900000);
		LegoIdManager lLegoId = SignInTests.StartLegoId(mServer.Url);
		Assert.True(SignInTests.InitializeLegoId(lLegoId));
		LEGOSDKFacade.Instance.StandInSignIn(lAnn);
		Assert.True(RunUntil(() => lLegoId.Token != string.Empty, 10f));

		Assert.Equal(EAsyncResult.SUCCESS, PostBossTime(lLegoId.Token, 83456));
		LeaderboardPopup lPopup = ShowLeaderboard();

		List<string> lRows = lPopup.m_ScrollListContents.GetComponentsInChildren<TimeScoreView>().Select(v => v.m_RankTextfield.text + " " + v.m_NameTextfield.text + " " + v.m_TimeTextfield.text).ToList();
		Assert.Contains("2 " + lAnn + " 01:23:45", lRows);
		Assert.True(lRows.IndexOf("1 Bob 00:50:00") < lRows.IndexOf("2 " + lAnn + " 01:23:45"));
		Assert.True(lRows.FindIndex(r => r.StartsWith("3 Cyd")) > lRows.IndexOf("2 " + lAnn + " 01:23:45"));
		Assert.Equal(lAnn, lPopup.m_PlayerScoreView.m_NameTextfield.text);
	}

	[Theory]
	[InlineData(false, true, "", "Leaderboard/NetworkError")]
	[InlineData(true, false, "/api", "Leaderboard/NoToken")]
	[InlineData(true, true, "/api/missing", "Leaderboard/NoResult")]
	public void LeaderboardErrorsShowTheirMessage(bool aServerUp, bool aSignIn, string aGameServerPath, string aExpectedTerm)
	{
		LegoIdManager lLegoId = SignInTests.StartLegoId(mServer.Url);
		Assert.True(SignInTests.InitializeLegoId(lLegoId));
		if (aSignIn)
		{
			LEGOSDKFacade.Instance.StandInSignIn("Dee");
			Assert.True(RunUntil(() => lLegoId.Token != string.Empty, 10f));
		}
		string lIdServer = aServerUp ? mServer.Url + "/id" : "http://127.0.0.1:9/id";
		MonoSingleton<Where2GoManager>.Instance.UpdateGameServerAndLegoIdServerUrlFromConfig(new ApplicationManager.Configuration { m_GameServerURL = mServer.Url + aGameServerPath, m_LegoIdServerURL = lIdServer });

		LeaderboardPopup lPopup = ShowLeaderboard();
		Assert.True(lPopup.m_MessageBox.activeSelf);
		Assert.Equal(I2.Loc.LocalizationManager.GetTermTranslation(aExpectedTerm), lPopup.m_MessageBoxLabel.text);
	}

	// Job 27: the world map sets out the weekly boss once two bosses are beaten in play, chosen among them: the shipped boss
	// missions' Jestro and Beast Master. Each win goes back to the world map, whose scene objects are built as it loads.
	[Theory]
	[InlineData(1)]
	[InlineData(2)]
	public void WeeklyBossIsChosenAmongBeatenOnceTwoAreBeaten(int aBossMissions)
	{
		SignInTests.StartLegoId(mServer.Url);	// the configured game server, before the progression asks it for the weekly reset
		MonoSingleton<DialogManager>.Instance.LoadDialogPopup();	// as the boot does
		BossProgressionManager lBosses = MonoSingleton<ProgressionManager>.Instance.BossProgressionManager;
		lBosses.UpdateNextWeeklyBossTime();	// as the boot asks once it has loaded the save (Starter.LaunchGame)
		Assert.True(RunUntil(() => lBosses.IsNeedToSpawnNewWeeklyBoss(), 10f));
		List<EEnemy> lBeaten = new List<EEnemy>();
		WorldZone lZone = null;
		foreach (string lPath in new[] { "Battle/Mission02", "WorldMap/Mission04" }.Take(aBossMissions))
		{
			MissionData lMission = new RData(lPath, null, typeof(MissionData)).target as MissionData;
			BattleTests.WinTwoZoneMission(lMission);
			Assert.True(RunUntil(() => Program.Tap("Next"), 20f));
			Assert.True(RunUntil(() => Program.Tap("BigWorldMap"), 20f));
			Assert.True(RunUntil(() => MonoSingleton<UnityScreenManagerGame>.Instance.CurrentLevel == EScene.WorldMap, 20f));
			lBeaten.Add(lMission.MinibossEnemyType);
			lZone = WorldMapTests.BuildMap(EZone.Onboarding, null);
		}

		CombatCube lWeekly = lZone.m_SpawnManager.WeeklyBattleSpawnPoint;
		Assert.Equal(lBeaten, lBosses.BeatenBosses);
		Assert.Equal(aBossMissions >= 2, lWeekly.gameObject.activeSelf);
		Assert.Equal(aBossMissions >= 2, lBeaten.Contains(lWeekly.FightData.m_CombatZoneConfigList[0].m_InitialEnemyList[0]));
		Assert.Equal(aBossMissions < 2, lBosses.IsNeedToSpawnNewWeeklyBoss());
	}
}

// The game is built with this symbol (Game.csproj); calls to its [Conditional] analytics methods need it here too.
#define ENABLE_ANALYTICS
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using Flurry = Analytics.Flurry;
using FrimaEngine;
using UnityEngine;
using Xunit;

/// <summary>
/// Battles run frame by frame through CombatTransitionManager.BeginCombat, CombatLoader and
/// CombatManager. Levels are empty scenes, so the tests build the arena objects the loader looks
/// for (combat zones with their spawn points, the entrance) once the battle level is loaded, and
/// send the animation events the engine would (hits, door opened).
/// </summary>
public class BattleTests : GameTest
{
	public BattleTests() { Setup(); }

	#region Helpers (shared: other battle tests call Setup then StartBattle)
	/// <summary>The launcher scene's managers and the design bundles, without the boot chain.</summary>
	public static void Setup()
	{
		LaunchManagers();
	}

	public static MissionData Mission(string aName)
	{
		return new RData("Battle/" + aName, null, typeof(MissionData)).target as MissionData;
	}

	internal static CombatManager Combat { get { return MonoSingleton<CombatManager>.Instance; } }
	internal static EnemySpawnManager Spawner { get { return MonoSingleton<EnemySpawnManager>.Instance; } }

	/// <summary>What the battle scene holds: its event system, the ground, the entrance, then one zone per fight along -x.</summary>
	internal static void BuildArena(int aZoneCount)
	{
		new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
		GameObject lGround = new GameObject("Ground");
		lGround.layer = LayerConstants.GROUND;
		lGround.transform.position = new Vector3(-15f * aZoneCount, -0.5f, 0f);
		lGround.AddComponent<BoxCollider>().size = new Vector3(30f * aZoneCount + 60f, 1f, 80f);
		GameObject lEntrance = new GameObject("Entrance");
		GameObject lSpawn = new GameObject("CharacterSpawnPoint");
		lSpawn.transform.parent = lEntrance.transform;
		lEntrance.transform.position = new Vector3(15f, 0f, 0f);
		lEntrance.AddComponent<CombatZoneEntrance>().m_CharacterSpawnPoint = lSpawn.AddComponent<CharacterSpawnPoint>();
		for (int i = 0; i < aZoneCount; i++)
		{
			GameObject lZone = new GameObject("CombatZone" + i);
			lZone.transform.position = new Vector3(-30f * i, 0f, 0f);
			BoxCollider lTrigger = lZone.AddComponent<BoxCollider>();
			lTrigger.isTrigger = true;
			lTrigger.size = new Vector3(20f, 4f, 20f);
			CombatZone lCombatZone = lZone.AddComponent<CombatZone>();
			lCombatZone.m_Center = Child(lZone, "Center", Vector3.zero);
			lCombatZone.m_SpecificCamMoveTo = new CamMoveTo(null, 0f);
			Child(lZone, "Chest", Vector3.zero).gameObject.AddComponent<ChestSpawnPoint>();
			for (int j = 0; j < 3; j++)
			{
				lCombatZone.m_InitialSpawnPoints.Add(Child(lZone, "Initial" + j, new Vector3(1.5f, 0f, j - 1f)));
				lCombatZone.m_SpawnPoints.Add(Child(lZone, "Spawn" + j, new Vector3(1.5f, 0f, j - 1f)).gameObject.AddComponent<SpawnPoint>());
			}
		}
	}

	static Transform Child(GameObject aParent, string aName, Vector3 aLocal)
	{
		GameObject lChild = new GameObject(aName);
		lChild.transform.parent = aParent.transform;
		lChild.transform.localPosition = aLocal;
		return lChild.transform;
	}

	/// <summary>
	/// Starts aMission with Clay and aSecond (unlocked here): loading, intro, knight selection, then
	/// the controlled knight enters the first zone (unless told not to). Returns it once the zone's fight has begun.
	/// </summary>
	public static KnightController StartBattle(MissionData aMission, EKnightType aSecond = EKnightType.Lance, bool aEnterFirstZone = true)
	{
		MonoSingleton<ProgressionManager>.Instance.UnlockCharacter(aSecond);
		PlayerLoopStandIn.LevelLoaded += aLevel => { if (aLevel == aMission.m_Scene.ToString()) BuildArena(aMission.m_CombatZoneConfigList.Count); };
		MonoSingleton<CombatTransitionManager>.Instance.BeginCombat(aMission);
		Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<CombatCamera>() != null, 20f));
		UnityEngine.Object.FindObjectOfType<CombatIntroFortrex>().OnDoorOpened();	// the door animation's event
		Run(0.5f);
		Assert.Equal(aSecond != EKnightType.Axl, GameObject.Find("AxlUnavailable") != null);	// the notice shows while Axl is locked
		Assert.True(Program.Tap("Clay") && Program.Tap(aSecond.ToString()) && Program.Tap("Fight"));
		Assert.True(RunUntil(() => Combat.GetKnightList().Count == 2, 10f));
		KnightController lKnight = Combat.GetControlledKnight();
		Assert.True(RunUntil(() => lKnight.IsListeningInput, 15f));
		if (aEnterFirstZone) EnterZone(0);
		return lKnight;
	}

	/// <summary>A finger on the gameplay panel at the screen point of aWorld, as the main camera sees it, lifted the next frame.</summary>
	internal static void Touch(Vector3 aWorld)
	{
		InputStandIn.Touch(Camera.main.WorldToScreenPoint(aWorld));
		Run(0.1f);
	}

	/// <summary>The player taps the ground towards the zone's middle, at most 10 units ahead, until the knight walks into its trigger.</summary>
	internal static void EnterZone(int aIndex)
	{
		Vector3 lCenter = UnityEngine.Object.FindObjectsOfType<CombatZone>().First(z => z.name == "CombatZone" + aIndex).transform.position;
		Assert.True(RunUntil(() =>
		{
			Vector3 lKnight = Combat.GetControlledKnight().transform.position;
			Touch(lKnight + (lCenter - lKnight).normalized * Mathf.Min(10f, (lCenter - lKnight).magnitude));
			Run(0.5f);
			return Spawner.IsFightOngoing();
		}, 20f));
	}

	/// <summary>The player taps the enemy nearest the knight (see TapEnemy).</summary>
	internal static void TapNearestEnemy()
	{
		KnightController lKnight = Combat.GetControlledKnight();
		TapEnemy(Combat.GetEnemyList().Where(e => !e.IsDead()).OrderBy(e => Vector3.Distance(e.transform.position, lKnight.transform.position)).FirstOrDefault());
	}

	/// <summary>The player taps the enemy when the knight listens; the swing the knight has started lands its hit (see LandSwing).</summary>
	internal static void TapEnemy(CharacterController aEnemy)
	{
		KnightController lKnight = Combat.GetControlledKnight();
		FollowSwings(lKnight);
		if (aEnemy != null && lKnight.IsListeningInput) Touch(aEnemy.transform.position + Vector3.up);
		LandSwing(lKnight);
	}

	static KnightController sSwingingKnight;
	static bool sSwingToLand;

	/// <summary>Each swing the knight starts (its OnAttack, as its animator's trigger) plays the swing's clip, whose hit is still to land.</summary>
	static void FollowSwings(KnightController aKnight)
	{
		if ((object)sSwingingKnight == aKnight) return;
		sSwingingKnight = aKnight;
		sSwingToLand = false;
		aKnight.OnAttack += () => { if ((object)sSwingingKnight == aKnight) sSwingToLand = true; };
	}

	/// <summary>The swing clip's event, once per swing: the started swing's hit lands (OnMeleeHit) if the knight is still in it.</summary>
	static void LandSwing(KnightController aKnight)
	{
		if (!sSwingToLand) return;
		sSwingToLand = false;
		if (aKnight.CompareState(KNIGHT_STATE.ATTACK)) aKnight.SendMessage("OnMeleeHit");
	}

	/// <summary>The player fights until the zone's waves are over.</summary>
	internal static void FightZone()
	{
		Assert.True(RunUntil(() =>
		{
			TapNearestEnemy();
			return !Spawner.IsFightOngoing();
		}, 60f));
	}

	/// <summary>The enemies' swings land (their animation events) until the controlled knight changes or the fight is over.</summary>
	static void EnemiesHitUntilKnightChanges()
	{
		KnightController lKnight = Combat.GetControlledKnight();
		Assert.True(RunUntil(() =>
		{
			LandEnemySwings();
			Run(0.2f);	// a swing's clip
			return Combat.GetControlledKnight() != lKnight || lKnight.HP <= 0;
		}, 60f));
	}

	/// <summary>Each melee swing an enemy has started (its animator's trigger) plays its clip once: the hit lands, then the swing ends.</summary>
	internal static void LandEnemySwings()
	{
		foreach (CharacterController lEnemy in Combat.GetEnemyList().ToArray())
		{
			Animator lAnimator = lEnemy.GetComponentInChildren<Animator>();
			if (lAnimator == null || !lAnimator.GetBool("MeleeAttack")) continue;
			lAnimator.ResetTrigger("MeleeAttack");	// the clip's transition takes the trigger
			lEnemy.SendMessage("OnMeleeHit");
			lEnemy.SendMessage("MeleeAttackDone");
		}
	}

	/// <summary>The player taps the chest of the last zone: the knight walks to it, which wins the fight.</summary>
	internal static void OpenLastChest()
	{
		LootChest lChest = null;
		Assert.True(RunUntil(() => (lChest = UnityEngine.Object.FindObjectOfType<LootChest>()) != null, 10f));
		Touch(lChest.transform.position);
	}

	/// <summary>The player wins a two-zone mission through to its end event.</summary>
	internal static void WinTwoZoneMission(MissionData aMission)
	{
		StartBattle(aMission);
		FightZone();
		EnterZone(1);
		FightZone();
		OpenLastChest();
		TapThroughEndEvent();
	}

	/// <summary>A won mission's end event: once its dialog shows, taps (the first ends the typing, one after 2 s closes) until the result scene.</summary>
	internal static void TapThroughEndEvent()
	{
		Assert.True(RunUntil(() => MonoSingleton<DialogManager>.Instance.IsVisible, 30f));
		Assert.True(RunUntil(() =>
		{
			if (InputStandIn.Pending == 0) InputStandIn.PressKey(KeyCode.Mouse0);
			return MonoSingleton<UnityScreenManagerGame>.Instance.CurrentLevel == EScene.Resultscreen;
		}, 20f));
	}

	string SavePath { get { return Path.Combine(mPersistentPath, "SaveGame.bin"); } }
	#endregion

	// The last chest wins the fight, the mission is completed, the result screen adds its XP and saves; the battle's analytics are sent.
	[Fact]
	public void BattleIsWonThroughLoaderAndManagers()
	{
		FrimaEngine.MonoSingleton<AnalyticsManager>.Instance.CompleteInitialization();
		MonoSingleton<DialogManager>.Instance.LoadDialogPopup();	// as the boot does
		StartBattle(Mission("Mission01"));
		FightZone();
		OpenLastChest();
		TapThroughEndEvent();
		Assert.True(MonoSingleton<ProgressionManager>.Instance.IsMissionCompleted(1));
		Flurry.Record lBattle = Analytics.MonoSingleton<Flurry>.Instance.Events.Find(e => e.Name == "Battle");
		Assert.Equal("Win", lBattle.Parameters["Battle Result"]);
		Assert.Equal("1", lBattle.Parameters["Mission Id"]);
		Assert.Contains(Analytics.MonoSingleton<Flurry>.Instance.Events, e => e.Name == "KnightUsedInBattle" && e.Parameters["Knight ID 2"] == "Lance");
		// The screen's flow adds the mission's XP before it shows Next.
		Assert.True(RunUntil(() => MonoSingleton<ProgressionManager>.Instance.EarnedXP == Mission("Mission01").EndBattleXP && Program.Tap("Next"), 20f));
		Assert.True(RunUntil(() => File.Exists(SavePath) && Program.Tap("BigWorldMap"), 20f));
		Assert.True(RunUntil(() => MonoSingleton<UnityScreenManagerGame>.Instance.CurrentLevel == EScene.WorldMap, 20f));
	}

	// The first knight knocked out hands over to the second, the second loses the fight, each
	// knock-out reported; the lose screen saves, then retries or leaves.
	[Theory]
	[InlineData("Restart", EScene.Knightonia_Forest_1)]
	[InlineData("WorldMap", EScene.WorldMap)]
	public void LostBattleRetriesOrLeaves(string aButton, EScene aNextScene)
	{
		FrimaEngine.MonoSingleton<AnalyticsManager>.Instance.CompleteInitialization();
		StartBattle(Mission("Mission01"));
		EnemiesHitUntilKnightChanges();
		Assert.True(RunUntil(() => Combat.GetControlledKnight() != null && Combat.GetControlledKnight().GetKnightType() == EKnightType.Lance, 10f));
		EnemiesHitUntilKnightChanges();
		Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<CombatResultScreenLose>() != null, 30f));
		Assert.Equal(new[] { "Clay", "Lance" }, Analytics.MonoSingleton<Flurry>.Instance.Events.Where(e => e.Name == "PlayerKilled").Select(e => e.Parameters["Knight ID"]));
		Assert.Equal("1", Analytics.MonoSingleton<Flurry>.Instance.Events.Find(e => e.Name == "KnightUsedInBattle").Parameters["Knight 2 Number Of Time Used"]);
		Assert.False(MonoSingleton<ProgressionManager>.Instance.IsMissionCompleted(1));
		Run(1f);
		Assert.True(Program.Tap(aButton));
		Assert.True(RunUntil(() => File.Exists(SavePath) && Application.loadedLevelName == aNextScene.ToString(), 30f));
		Run(1f);
	}

	// The HUD's switch button swaps the knights, there and back; the life bar follows the knight in control, its fades ending at a frame step that does not divide them.
	[Fact]
	public void HudSwapsKnights()
	{
		StartBattle(Mission("Mission01"), EKnightType.Lance, false);
		KnightLifeBar lBar = Combat.GetCombatHUD().CurrentKnightLifeBar;
		foreach (EKnightType lNext in new[] { EKnightType.Lance, EKnightType.Clay })
		{
			Assert.True(RunUntil(() => Program.Tap("SwitchKnights"), 10f));
			for (int i = 0; i < 100; i++) PlayerLoopStandIn.RunFrame(0.045f);
			Assert.True(Combat.GetControlledKnight().GetKnightType() == lNext && Combat.GetControlledKnight().IsListeningInput);
			Assert.Same(Combat.GetControlledKnight(), lBar.CharacterController);
			Assert.Equal(lNext.ToString(), lBar.KnightName.text);
			Assert.Equal("UiKnightPict" + lNext + "_Ui", lBar.KnightImage.sprite.name);
		}
	}

	// A finger held on the enemy the knight swings at charges its attack; lifted once the charge is ready, the
	// charged attack's hit lands on that enemy while the attack plays.
	[Fact]
	public void HeldFingerReleasesTheChargedAttackOnTheEnemy()
	{
		KnightController lKnight = StartBattle(Mission("Mission01"));
		CharacterController lEnemy = Combat.GetEnemyList().OrderBy(e => Vector3.Distance(e.transform.position, lKnight.transform.position)).First();
		Touch(lEnemy.transform.position + Vector3.up);	// the knight walks up to it and swings
		Assert.True(RunUntil(() => lKnight.CompareState(KNIGHT_STATE.ATTACK), 5f));
		Vector2 lFinger = Camera.main.WorldToScreenPoint(lEnemy.transform.position + Vector3.up);
		InputStandIn.Touch(lFinger, TouchPhase.Began);
		Assert.True(RunUntil(() => lKnight.CompareState(KNIGHT_STATE.CHARGING), 5f));
		Run(2f);	// held past the charge's ready delay
		int lHP = lEnemy.HP;
		InputStandIn.Touch(lFinger, TouchPhase.Ended);
		Assert.True(RunUntil(() => lKnight.CompareState(KNIGHT_STATE.CHARGE_ATTACK), 1f));
		Run(0.5f);	// the attack plays on: its clip's end is not sent
		Assert.True(lKnight.CompareState(KNIGHT_STATE.CHARGE_ATTACK));
		Assert.True(lEnemy.HP < lHP);
	}

	// Enemies come at the higher of the effective and the team level, 5 lower for EASY and 5 higher for HARD.
	[Theory]
	[InlineData(EBattleType.REGULAR, 0, 1)]
	[InlineData(EBattleType.EASY, 1000, 1)]
	[InlineData(EBattleType.HARD, 1000, 11)]
	public void EnemyLevelFollowsTheLevelRule(EBattleType aType, int aXp, int aLevel)
	{
		MissionData lMission = Mission("Mission01");
		lMission.BattleType = aType;
		MonoSingleton<ProgressionManager>.Instance.AddEarnedXp(aXp, true);
		StartBattle(lMission);
		Assert.NotEmpty(Combat.GetEnemyList());
		Assert.All(Combat.GetEnemyList(), e => Assert.Equal(aLevel, ((EnemyController)e).Level));
	}

	// A DELAY wave lets the next wave in while the first is alive; a KILL_ALL_ENEMIES wave waits.
	[Theory]
	[InlineData(ENextWaveCondition.DELAY, 4)]
	[InlineData(ENextWaveCondition.KILL_ALL_ENEMIES, 2)]
	public void NextWaveWaitsForItsCondition(ENextWaveCondition aCondition, int aEnemies)
	{
		MissionData lMission = Mission("Mission01");
		CombatZoneConfig lZone = lMission.m_CombatZoneConfigList[0];
		lZone.m_InitialEnemyList.Clear();
		EnemyWave lFirst = lZone.m_EnemyWaveList[0];
		lFirst.NextWaveCondition = aCondition;
		lZone.m_EnemyWaveList.Add(new EnemyWave { WaveType = lFirst.WaveType, QuantityToSpawn = lFirst.QuantityToSpawn, EnemyInfo = lFirst.EnemyInfo, EnemyToSpawnAroundPlayer = lFirst.EnemyToSpawnAroundPlayer });
		StartBattle(lMission);
		Run(5f);
		Assert.Equal(aEnemies, CombatEnemyUtil.GetEnemyCount());
	}

	// Jestro's phase follows its health: phase 2 at 70% or less, phase 3 at 40% or less (one big hit passes through phase 2), each change entering CHANGE_PHASE.
	[Theory]
	[InlineData(0.71f, typeof(JestroPhase1))]
	[InlineData(0.70f, typeof(JestroPhase2))]
	[InlineData(0.40f, typeof(JestroPhase3))]
	public void JestroPhaseFollowsItsHealth(float aHealthLeft, Type aPhase)
	{
		MissionData lMission = Mission("Mission02");
		lMission.m_CombatZoneConfigList.RemoveAt(0);	// straight to the boss zone
		KnightController lKnight = StartBattle(lMission);
		Jestro lJestro = UnityEngine.Object.FindObjectOfType<Jestro>();
		Assert.IsType<JestroPhase1>(lJestro.GetComponent<JestroPhase>());
		lJestro.ReceiveHit(new HitData(lJestro.MaxHP - Mathf.RoundToInt(lJestro.MaxHP * aHealthLeft), lKnight));
		Run(0.1f);
		Assert.IsType(aPhase, lJestro.GetComponent<JestroPhase>());
		Assert.Equal(aPhase != typeof(JestroPhase1), lJestro.CompareState((ENEMY_STATE)JESTRO_STATE.CHANGE_PHASE));
	}

	// The first mission's end event (FindLance) unlocks its knight and tells it in a dialog; tapped through, the result scene follows.
	[Fact]
	public void MissionEndEventUnlocksItsKnight()
	{
		MonoSingleton<DialogManager>.Instance.LoadDialogPopup();	// as the boot does
		StartBattle(Mission("Mission01"), EKnightType.Axl);
		Assert.False(MonoSingleton<ProgressionManager>.Instance.IsKnightTypeUnlocked(EKnightType.Lance));
		FightZone();
		OpenLastChest();
		Assert.True(RunUntil(() => MonoSingleton<DialogManager>.Instance.IsVisible, 30f));
		Assert.True(MonoSingleton<ProgressionManager>.Instance.IsKnightTypeUnlocked(EKnightType.Lance));
		DialogPanel lPanel = MonoSingleton<DialogManager>.Instance.GetDialogPopup().DialogPanelList[0];
		Assert.True(RunUntil(() => lPanel.m_MessageLabel.text == "Clay! Let me ride with you.", 5f));
		Assert.Equal(EScene.Knightonia_Forest_1, MonoSingleton<UnityScreenManagerGame>.Instance.CurrentLevel);
		Assert.True(RunUntil(() =>
		{
			if (InputStandIn.Pending == 0) InputStandIn.PressKey(KeyCode.Mouse0);	// taps: the first ends the typing, one after 2 s closes
			return MonoSingleton<UnityScreenManagerGame>.Instance.CurrentLevel == EScene.Resultscreen;
		}, 20f));
		Assert.True(MonoSingleton<ProgressionManager>.Instance.IsMissionCompleted(1));
	}

	// Reaching the boss mission's first zone while the mission's intro music plays fades it out, then plays the zone music's
	// intro alone.
	[Fact]
	public void BossZoneMusicStartsWithItsIntro()
	{
		MissionData lMission = Mission("Mission02");
		StartBattle(lMission);
		Run(2f);	// past the fade
		Assert.Equal(new[] { lMission.m_CombatZoneConfigList[0].m_MusicToPlay + "Intro" }, UnityEngine.Object.FindObjectsOfType<AudioObject>().Where(a => a.IsPlaying() && a.m_Category == AudioManager.MUSIC_CATEGORY).Select(a => a.name));
	}
}

/// <summary>The boss fight with a signed-in player, whose boss time goes to the server stand-in's leaderboard.</summary>
public class BossBattleTests : GameTest, IClassFixture<ServerFixture>
{
	readonly ServerFixture mServer;

	public BossBattleTests(ServerFixture aServer) { mServer = aServer; BattleTests.Setup(); }

	// Mission02's boss goes through its three phases under the knight's swings; knocked out, it is registered as
	// beaten and its fight time is posted; back on the world map, the leaderboard lists the player at that time, between a faster
	// and a slower player.
	[Fact]
	public void BossKnockedOutIsBeatenAndItsTimePosted()
	{
		LeaderboardTests.PostOtherPlayer(mServer.Url, "Bob", 10);
		LeaderboardTests.PostOtherPlayer(mServer.Url, "Cyd", 900000);
		LegoIdManager lLegoId = SignInTests.StartLegoId(mServer.Url);
		Assert.True(SignInTests.InitializeLegoId(lLegoId));
		string lAnn = "Ann" + Guid.NewGuid().ToString("N").Substring(0, 6);
		LEGOSDKFacade.Instance.StandInSignIn(lAnn);
		Assert.True(RunUntil(() => lLegoId.Token != string.Empty, 10f));
		MonoSingleton<DialogManager>.Instance.LoadDialogPopup();	// as the boot does
		PlayerLoopStandIn.LevelLoaded += aLevel => { if (aLevel == EScene.WorldMap.ToString()) WorldMapTests.BuildMapObjects(EZone.Onboarding, null); };

		BattleTests.StartBattle(BattleTests.Mission("Mission02"));
		BattleTests.FightZone();
		Run(1f);
		BattleTests.EnterZone(1);
		Jestro lJestro = UnityEngine.Object.FindObjectOfType<Jestro>();
		List<Type> lPhases = new List<Type>();
		Assert.True(RunUntil(() =>
		{
			BattleTests.TapEnemy(lJestro);
			JestroPhase lPhase = lJestro.GetComponent<JestroPhase>();
			if (lPhase != null && !lPhases.Contains(lPhase.GetType())) lPhases.Add(lPhase.GetType());
			return lJestro.IsDead();
		}, 20f));
		Assert.Equal(new[] { typeof(JestroPhase1), typeof(JestroPhase2), typeof(JestroPhase3) }, lPhases);
		Assert.Contains(EEnemy.JESTRO, MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.BeatenBosses);

		HttpClient lClient = new HttpClient();
		lClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + lLegoId.Token);
		string lEntry = null;
		Assert.True(RunUntil(() => (lEntry = lClient.GetAsync(mServer.Url + "/api/leaderboard/user?bossId=0").Result.Content.ReadAsStringAsync().Result).Contains("\"entry\""), 10f));
		TimeSpan lTime = lJestro.GetCurrentFightTime();
		Assert.Equal((int)lTime.TotalMilliseconds, JsonDocument.Parse(lEntry).RootElement.GetProperty("entry").GetProperty("score").GetInt32());

		BattleTests.OpenLastChest();
		BattleTests.TapThroughEndEvent();
		Assert.True(RunUntil(() => Program.Tap("Next"), 20f));
		Assert.True(RunUntil(() => Program.Tap("BigWorldMap"), 20f));
		Assert.True(RunUntil(() => MonoSingleton<WorldMapManager>.IsInstantiated && Program.Tap("Leaderboard"), 20f));
		LeaderboardPopup lPopup = LeaderboardTests.ShownLeaderboard();
		string lAnnRow = "2 " + lAnn + " " + string.Format("{0:00}:{1:00}:{2:00}", (int)lTime.TotalMinutes, lTime.Seconds, lTime.Milliseconds / 10);
		List<string> lRows = lPopup.m_ScrollListContents.GetComponentsInChildren<TimeScoreView>().Select(v => v.m_RankTextfield.text + " " + v.m_NameTextfield.text + " " + v.m_TimeTextfield.text).ToList();
		Assert.Equal(new[] { "1 Bob 00:00:01", lAnnRow, "3 Cyd 15:00:00" }, lRows);
		Assert.Equal(lAnn, lPopup.m_PlayerScoreView.m_NameTextfield.text);
	}
}

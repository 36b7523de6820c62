using System.Collections.Generic;
using System.IO;
using System.Linq;
using FrimaEngine;
using UnityEngine;
using Xunit;

/// <summary>Jobs 10-12 over a world map built as its scene would hold it (scenes are not written).</summary>
public class WorldMapTests : ProgressionGameTest
{
	internal static UnityScreenManagerGame Screens { get { return MonoSingleton<UnityScreenManagerGame>.Instance; } }

	internal static T Shown<T>() where T : Object { return Object.FindObjectOfType<T>(); }

	/// <summary>Leaves a map built by the test the way the game leaves it, so that it keeps no handler into the next test.</summary>
	public override void Dispose()
	{
		if (MonoSingleton<WorldMapManager>.IsInstantiated)
		{
			Screens.ChangeLevel(EScene.EmptyScene, false);
			Run(1f);
		}
		base.Dispose();
	}

	/// <summary>The power data, loaded as the boot loads it.</summary>
	internal static void LoadPowers()
	{
		OpenBundles("Power/Design/Data");
		Starter lStarter = new GameObject("Starter").AddComponent<Starter>();
		lStarter.enabled = false;
		lStarter.StartCoroutine("LoadPowerData");
		MonoSingleton<DialogManager>.Instance.LoadDialogPopup();
		Run(0.1f);
	}

	/// <summary>The power data as the boot loads it, then the main menu level and screen as the splash screen opens them.</summary>
	internal static void OpenMainMenu()
	{
		LoadPowers();
		Screens.ChangeLevel(EScene.MainMenu, true, new ScreenInfo(EScreen.MainMenu), true, true, true);
		Run(2f);
		Assert.NotNull(Shown<MainMenuUI>());
	}

	/// <summary>
	/// The world map scene's objects: the vehicle, the main camera following it, one zone (gated by
	/// aRequirement when given) whose spawn manager holds a mission cube for each of aMissions, and
	/// the manager with the map boundaries.
	/// </summary>
	internal static WorldZone BuildMap(EZone aZone, string aRequirement, params string[] aMissions)
	{
		if (Screens.CurrentLevel != EScene.WorldMap)
		{
			Screens.ChangeLevel(EScene.WorldMap, true, null, true, false, true);
			Run(2f);
		}
		WorldZone lZone = BuildMapObjects(aZone, aRequirement, aMissions);
		Run(0.5f);
		return lZone;
	}

	/// <summary>What the world map scene holds (see BuildMap), built when its level loads.</summary>
	internal static WorldZone BuildMapObjects(EZone aZone, string aRequirement, params string[] aMissions)
	{
		new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
		GameObject lGround = new GameObject("Ground");
		lGround.layer = LayerConstants.GROUND;
		lGround.transform.position = new Vector3(100f, -0.5f, 100f);
		lGround.AddComponent<BoxCollider>().size = new Vector3(400f, 1f, 400f);
		GameObject lFortrex = new GameObject("WorldMapFortrex");
		lFortrex.AddComponent<Rigidbody>();
		BoxCollider lBody = lFortrex.AddComponent<BoxCollider>();
		lBody.center = new Vector3(0f, 1.5f, 0f);
		lBody.size = new Vector3(4f, 3f, 6f);
		FortrexController lController = lFortrex.AddComponent<FortrexController>();
		lController.mVisual = new GameObject("Visual");
		lController.mVisual.AddComponent<MeshRenderer>().sharedMaterials = new[] { new Material((Shader)null), new Material((Shader)null) };
		lController.mLevelCollider = new GameObject("Level").AddComponent<MeshCollider>();
		lController.mFrontSampler = lFortrex.transform;
		lController.m_ZoneVehicles = new List<ZoneVehicle>();
		GameObject lCamera = new GameObject("Main Camera");
		lCamera.tag = "MainCamera";
		lCamera.transform.rotation = Quaternion.Euler(55f, 0f, 0f);
		lCamera.AddComponent<Camera>();
		lCamera.AddComponent<Animator>();
		new GameObject("AudioListener").transform.SetParent(lCamera.transform);
		lCamera.AddComponent<WorldCam>().mTarget = lFortrex.transform;

		GameObject lZoneObject = new GameObject(aZone.ToString());
		WorldZone lZone = lZoneObject.AddComponent<WorldZone>();
		lZone.m_Zone = aZone;
		lZone.m_SpawnManager = lZoneObject.AddComponent<CombatSpawnManager>();
		lZone.m_SpawnManager.MissionSpawnList = new List<CombatCube>();
		for (int i = 0; i < aMissions.Length; i++)
		{
			lZone.m_SpawnManager.MissionSpawnList.Add(BuildCube(aMissions[i], new Vector3(50f * (i + 1), 0f, 0f)));
		}
		lZone.m_SpawnManager.WeeklyBattleSpawnPoint = BuildCube("WorldMap/WeeklyBoss", new Vector3(0f, 0f, 150f));
		if (aRequirement != null)
		{
			ZoneRequirementSpawn lSpawn = lZoneObject.AddComponent<ZoneRequirementSpawn>();
			lSpawn.m_Requirement = new RData { m_Path = aRequirement };
			lSpawn.m_WorldZone = lZone;
			GameObject lGate = new GameObject("Gate");
			lGate.transform.SetParent(lZoneObject.transform);
			lGate.AddComponent<Animator>();
			GameObject lLights = new GameObject("FX_ZoneGate_Lights");
			lLights.AddComponent<ParticleSystem>();
			lLights.transform.SetParent(lGate.transform);
			lSpawn.m_GateZone = lGate.AddComponent<GateZone>();
			lSpawn.m_GateZone.m_LockGO = new GameObject("Lock");
			lSpawn.m_GateZone.m_KnightZone = EKnightType.None;
			BoxCollider lGateTrigger = lZoneObject.AddComponent<BoxCollider>();
			lGateTrigger.isTrigger = true;
			lGateTrigger.center = new Vector3(0f, 1f, GATE_Z);
			lGateTrigger.size = new Vector3(20f, 6f, 2f);
			lZone.m_EnterRequirements = new RData { m_Path = aRequirement };
			lZone.m_ZoneRequirement = lSpawn;
		}

		WorldMapManager lMap = new GameObject("WorldMapManager").AddComponent<WorldMapManager>();
		lMap.m_Fortrex = lController;
		lMap.SoundBankToLoad = new RData { m_Path = "WorldMap/SFX_WorldMap" };
		lMap.m_Zones = new List<WorldZone> { lZone };
		lMap.m_MapBoundary_BottomLeft = new GameObject("BottomLeft").transform;
		lMap.m_MapBoundary_TopRight = new GameObject("TopRight").transform;
		lMap.m_MapBoundary_TopRight.position = new Vector3(200f, 0f, 200f);
		return lZone;
	}

	/// <summary>A mission spot with its combat cube, as the zone's spawn manager lists them.</summary>
	static CombatCube BuildCube(string aMission, Vector3 aPosition)
	{
		GameObject lSpot = new GameObject("Spot " + aMission);
		lSpot.transform.position = aPosition;
		GameObject lCube = new GameObject(aMission);
		lCube.tag = "MissionWorldMapMarker";
		lCube.transform.SetParent(lSpot.transform, false);
		CombatCubeReference lReference = lCube.AddComponent<CombatCubeReference>();
		lReference.FXActivated = new GameObject("FX");
		lReference.AnimationRef = lCube.AddComponent<Animation>();
		lReference.IconScreen = lCube.AddComponent<MeshRenderer>();
		CombatCube lCombatCube = lCube.AddComponent<CombatCube>();
		lCombatCube.m_MissionData = new RData { m_Path = aMission };
		return lCombatCube;
	}

	[Fact]
	public void PlayShowsTheMapHudAndLeavingSavesTheVehiclePosition()
	{
		OpenMainMenu();
		NavigationTests.Tap("Play");
		Assert.Equal(EScene.WorldMap, Screens.CurrentLevel);
		BuildMap(EZone.Onboarding, null, "Battle/Mission01");
		WorldMapHUD lHud = Shown<WorldMapHUD>();
		Assert.NotNull(lHud);
		Assert.NotNull(lHud.GetComponentInChildren<Compass>());
		Assert.Equal(MonoSingleton<CharacterLevelManager>.Instance.CharacterLevel.ToString(), lHud.m_LevelNumberLabel.text);

		NavigationTests.Tap("Minimap");
		Assert.NotNull(Shown<WorldMinimapPopup>());
		NavigationTests.Tap("Close");
		Assert.Null(Shown<WorldMinimapPopup>());

		// A tap on the ground drives the vehicle there.
		Transform lFortrex = MonoSingleton<WorldMapManager>.Instance.m_Fortrex.transform;
		Vector3 lTapped = new Vector3(12f, 0f, 30f);
		InputStandIn.Touch(Camera.main.WorldToScreenPoint(lTapped));
		Assert.True(RunUntil(() => Vector3.Distance(lFortrex.position, lTapped) < 2f, 10f));
		NavigationTests.Tap("Back", 2f);
		Assert.Equal(EScene.MainMenu, Screens.CurrentLevel);
		Assert.NotNull(Shown<MainMenuUI>());
		Assert.True(Vector3.Distance(lTapped, MonoSingleton<NavigationManager>.Instance.m_FortrexPos) < 2f);
	}

	/// <summary>Drives the vehicle by a tap on the ground this far beside the first mission cube of the map.</summary>
	static void DriveToMission(WorldZone aZone, float aDistance)
	{
		Vector3 lTapped = aZone.m_SpawnManager.MissionSpawnList[0].transform.position + new Vector3(aDistance, 0f, 0f);
		InputStandIn.Touch(Camera.main.WorldToScreenPoint(lTapped));
		Assert.True(RunUntil(() => Vector3.Distance(MonoSingleton<WorldMapManager>.Instance.m_Fortrex.transform.position, lTapped) < 2f, 10f));
		Run(0.5f);
	}

	// Near the cube, the current mission asks to fight, a completed one to replay, one above the team level shows the level
	// it needs; driving away hides it.
	[Theory]
	[InlineData("Battle/Mission01", false, typeof(MissionConfirm))]
	[InlineData("Battle/Mission01", true, typeof(MissionCompletedConfirm))]
	[InlineData("WorldMap/Mission03", false, typeof(MissionRequirementScreen))]
	public void MissionCubeNearTheVehicleShowsItsScreen(string aMission, bool aCompleted, System.Type aScreen)
	{
		if (aCompleted) MonoSingleton<ProgressionManager>.Instance.CompleteMission(Load<MissionData>(aMission).Id, 1);
		WorldZone lZone = BuildMap(EZone.Onboarding, null, aMission);
		Assert.Null(Object.FindObjectOfType(aScreen));
		DriveToMission(lZone, 1f);
		UIScreen lShown = (UIScreen)Object.FindObjectOfType(aScreen);
		Assert.NotNull(lShown);
		if (lShown is MissionRequirementScreen) Assert.Equal("3", ((MissionRequirementScreen)lShown).m_TextInfoLevel.m_Text.text);
		DriveToMission(lZone, 10f);
		Assert.Null(Object.FindObjectOfType(aScreen));
	}

	// Fight: with fewer than four powers unlocked they are all equipped and the battle starts, the game saved; with four
	// the power selector opens.
	[Theory]
	[InlineData(3)]
	[InlineData(4)]
	public void FightStartsTheBattleOrOpensThePowerSelector(int aPowers)
	{
		LoadPowers();
		EPower[] lPowers = { EPower.STRONGHOLD_OF_RESOLUTION, EPower.THUNDERSHOCK, EPower.ROLLING_FIREBALL, EPower.DRAGON_OF_JUSTICE };
		ProgressionManager.PowerProgressionManager.ClearProgression();
		for (int i = 0; i < aPowers; i++) ProgressionManager.PowerProgressionManager.UnlockPower(lPowers[i]);
		WorldZone lZone = BuildMap(EZone.Onboarding, null, "Battle/Mission01");
		DriveToMission(lZone, 1f);
		string lSave = Path.Combine(mPersistentPath, "SaveGame.bin");
		File.Delete(lSave);

		Assert.True(Program.Tap("Fight"));
		EScene lExpected = aPowers < 4 ? EScene.Knightonia_Forest_1 : EScene.PowerSelectorBattle;
		Assert.True(RunUntil(() => Application.loadedLevelName == lExpected.ToString(), 10f));
		Assert.Equal(lExpected, Screens.CurrentLevel);
		Assert.Equal(aPowers < 4, File.Exists(lSave));
		if (aPowers < 4) Assert.Equal(lPowers.Take(aPowers), MonoSingleton<InventoryManager>.Instance.GetEquippedPowers().Take(aPowers));
	}

	const float GATE_Z = 20f;

	/// <summary>The player taps the ground short of the zone's gate, then past it: the vehicle drives into the gate's trigger, which shows its requirement screen.</summary>
	static ZoneRequirementScreen ShowRequirement(WorldZone aZone)
	{
		Transform lFortrex = MonoSingleton<WorldMapManager>.Instance.m_Fortrex.transform;
		InputStandIn.Touch(Camera.main.WorldToScreenPoint(new Vector3(0f, 0f, GATE_Z - 12f)));
		Assert.True(RunUntil(() => Mathf.Abs(lFortrex.position.z - (GATE_Z - 12f)) < 2f, 10f));
		Run(1.5f);
		InputStandIn.Touch(Camera.main.WorldToScreenPoint(new Vector3(0f, 0f, GATE_Z + 6f)));
		ZoneRequirementScreen lScreen = null;
		Assert.True(RunUntil(() => (lScreen = Shown<ZoneRequirementScreen>()) != null, 10f));
		Run(0.5f);
		return lScreen;
	}

	[Fact]
	public void ZoneUnlocksWhenItsRequirementsAreMetAndIsSaved()
	{
		WorldZone lZone = BuildMap(EZone.Knightonia, "Knightonia");
		ZoneProgressionManager lZones = MonoSingleton<ProgressionManager>.Instance.ZoneProgression;
		Assert.False(lZone.Unlocked);

		// Mission 1 not won yet: the unlock stays refused.
		ZoneRequirementScreen lScreen = ShowRequirement(lZone);
		Assert.False(lScreen.UnlockButton.interactable);
		Assert.True(lScreen.m_LockIcon.activeSelf);
		Assert.True(lScreen.GetComponentsInChildren<UnityEngine.UI.Button>().First(b => b.name == "Back").Press());
		Run(0.5f);

		MissionData lMission = Load<MissionData>("Battle/Mission01");
		MonoSingleton<ProgressionManager>.Instance.CompleteMission(lMission.Id, lMission.MissionOrder);
		lScreen = ShowRequirement(lZone);
		Assert.True(lScreen.UnlockButton.interactable);
		List<EZone> lUnlocked = new List<EZone>();
		lZones.OnZoneUnlocked += lUnlocked.Add;
		lScreen.UnlockButton.onClick.Invoke();
		Run(0.5f);
		Assert.True(lZone.Unlocked);
		Assert.True(lZones.IsZoneUnlocked(EZone.Knightonia));
		Assert.Equal(new[] { EZone.Knightonia }, lUnlocked);
		Assert.False(lZone.m_ZoneRequirement.m_GateZone.m_LockGO.activeSelf);

		SaveAndReload();
		Assert.True(MonoSingleton<ProgressionManager>.Instance.ZoneProgression.IsZoneUnlocked(EZone.Knightonia));
		Assert.False(MonoSingleton<ProgressionManager>.Instance.ZoneProgression.IsZoneUnlocked(EZone.Rockland));
	}

	// Rockland needs team level 3, Clay and Lance and mission 2: each one missing refuses it.
	[Theory]
	[InlineData(249, true, true)]
	[InlineData(250, false, true)]
	[InlineData(250, true, false)]
	[InlineData(250, true, true)]
	public void ZoneRequirementsAreAllChecked(int aXp, bool aLance, bool aMission)
	{
		ZoneRequirementData lRequirement = Load<ZoneRequirementData>("Rockland");
		MonoSingleton<ProgressionManager>.Instance.AddEarnedXp(aXp, true);
		if (aLance) MonoSingleton<ProgressionManager>.Instance.UnlockCharacter(EKnightType.Lance);
		if (aMission) MonoSingleton<ProgressionManager>.Instance.CompleteMission(Load<MissionData>("Battle/Mission02").Id, 2);
		Assert.Equal(aXp >= 250 && aLance && aMission, ZoneRequirementData.AreRequirementsFulfilled(lRequirement));
	}
}

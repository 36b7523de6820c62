using System.Collections.Generic;
using System.IO;
using System.Linq;
using FrimaEngine;
using UnityEngine;
using Xunit;

/// <summary>Driving the Fortrex, unlocking zones and picking missions, on a world map built as its scene would hold it (scenes are not written).</summary>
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
	/// aRequirement when given) whose spawn manager holds a mission cube for each of aMissions and a
	/// touch point, and the manager with the map boundaries.
	/// </summary>
	internal static WorldZone BuildMap(EZone aZone, string aRequirement, params string[] aMissions)
	{
		if (Screens.CurrentLevel != EScene.WorldMap) Screens.ChangeLevel(EScene.WorldMap, true, null, true, false, true);
		// Once the level has loaded (the game itself may be on its way there).
		Assert.True(RunUntil(() => Application.loadedLevelName == EScene.WorldMap.ToString(), 10f));
		WorldZone lZone = BuildMapObjects(aZone, aRequirement, aMissions);
		Run(0.5f);
		return lZone;
	}

	/// <summary>What the world map scene holds (see BuildMap), built when its level loads.</summary>
	internal static WorldZone BuildMapObjects(EZone aZone, string aRequirement, params string[] aMissions)
	{
		new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
		// The level's ground, which the vehicle rolls on: its controller gives it the driving material at a tap and the
		// braking one once the finger is up.
		GameObject lGround = new GameObject("Ground");
		lGround.layer = LayerConstants.GROUND;
		lGround.transform.position = new Vector3(100f, -0.5f, 100f);
		MeshCollider lLevel = lGround.AddComponent<MeshCollider>();
		lLevel.sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, new Vector3(400f, 1f, 400f)) };
		GameObject lFortrex = new GameObject("WorldMapFortrex");
		Rigidbody lRigidbody = lFortrex.AddComponent<Rigidbody>();
		lRigidbody.mass = 50f;
		lRigidbody.drag = 5f;
		BoxCollider lBody = lFortrex.AddComponent<BoxCollider>();
		lBody.center = new Vector3(0f, 1.5f, 0f);
		lBody.size = new Vector3(4f, 3f, 6f);
		FortrexController lController = lFortrex.AddComponent<FortrexController>();
		lController.mVisual = new GameObject("Visual");
		lController.mVisual.AddComponent<MeshRenderer>().sharedMaterials = new[] { new Material((Shader)null), new Material((Shader)null) };
		lController.mLevelCollider = lLevel;
		lController.mFloorPhys = new PhysicMaterial("Drive") { dynamicFriction = 0f, staticFriction = 0f };
		lController.mFloorPhysBreak = new PhysicMaterial("Brake") { dynamicFriction = 1f, staticFriction = 1f };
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
		// The zone's touch point spot, hidden until its spawn manager shows it.
		GameObject lTouchPoint = new GameObject("TouchPoint");
		lTouchPoint.SetActive(false);
		lTouchPoint.transform.position = TOUCH_POINT;
		lTouchPoint.AddComponent<TouchPointCube>().m_Zone = aZone;
		lZone.m_SpawnManager.TouchPointSpawnList = new List<TouchPointCube> { lTouchPoint.GetComponent<TouchPointCube>() };
		lZone.m_SpawnManager.TouchPointSpawnMaxCount = 1;
		if (aRequirement != null) BuildGate(lZone, aRequirement, EKnightType.None);

		WorldMapManager lMap = new GameObject("WorldMapManager").AddComponent<WorldMapManager>();
		lMap.m_Fortrex = lController;
		lMap.SoundBankToLoad = new RData { m_Path = "WorldMap/SFX_WorldMap" };
		lMap.m_Zones = new List<WorldZone> { lZone };
		lMap.m_MapBoundary_BottomLeft = new GameObject("BottomLeft").transform;
		lMap.m_MapBoundary_TopRight = new GameObject("TopRight").transform;
		lMap.m_MapBoundary_TopRight.position = new Vector3(200f, 0f, 200f);
		return lZone;
	}

	/// <summary>Where the zone's touch point stands, off the vehicle's other ways.</summary>
	internal static readonly Vector3 TOUCH_POINT = new Vector3(30f, 0f, 60f);

	/// <summary>
	/// The zone's gate GATE_Z ahead of it, with its lock (and, with no knight, its lights), and the trigger that asks for
	/// aRequirement; set up before it wakes.
	/// </summary>
	static void BuildGate(WorldZone aZone, string aRequirement, EKnightType aKnight)
	{
		ZoneRequirementSpawn lSpawn = aZone.gameObject.AddComponent<ZoneRequirementSpawn>();
		lSpawn.m_Requirement = new RData { m_Path = aRequirement };
		lSpawn.m_WorldZone = aZone;
		GameObject lGate = new GameObject("Gate");
		lGate.SetActive(false);
		lGate.transform.SetParent(aZone.transform, false);
		lGate.transform.localPosition = new Vector3(0f, 0f, GATE_Z);
		lGate.AddComponent<Animator>();
		GameObject lLock = new GameObject("ZoneGate_A_Lock_WM");
		lLock.transform.SetParent(lGate.transform, false);
		lSpawn.m_GateZone = lGate.AddComponent<GateZone>();
		lSpawn.m_GateZone.m_KnightZone = aKnight;
		if (aKnight == EKnightType.None)
		{
			GameObject lLights = new GameObject("FX_ZoneGate_Lights");
			lLights.AddComponent<ParticleSystem>();
			lLights.transform.SetParent(lGate.transform, false);
			lSpawn.m_GateZone.m_LockGO = lLock;
		}
		lGate.SetActive(true);
		BoxCollider lGateTrigger = aZone.gameObject.AddComponent<BoxCollider>();
		lGateTrigger.isTrigger = true;
		lGateTrigger.center = new Vector3(0f, 1f, GATE_Z);
		lGateTrigger.size = new Vector3(20f, 6f, 2f);
		aZone.m_EnterRequirements = new RData { m_Path = aRequirement };
		aZone.m_ZoneRequirement = lSpawn;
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
		Vector3 lTapped = new Vector3(12f, 0f, 30f);
		DriveTo(lTapped);
		NavigationTests.Tap("Back", 2f);
		Assert.Equal(EScene.MainMenu, Screens.CurrentLevel);
		Assert.NotNull(Shown<MainMenuUI>());
		Assert.True(Vector3.Distance(lTapped, MonoSingleton<NavigationManager>.Instance.m_FortrexPos) < 2f);
	}

	/// <summary>The player taps the ground at aPoint: the vehicle sets off, drives there and stops on it.</summary>
	internal static void DriveTo(Vector3 aPoint)
	{
		FortrexController lFortrex = MonoSingleton<WorldMapManager>.Instance.m_Fortrex;
		Rigidbody lBody = lFortrex.GetComponent<Rigidbody>();
		InputStandIn.Touch(Camera.main.WorldToScreenPoint(aPoint));
		Assert.True(RunUntil(() => lFortrex.HasDestination(), 2f));
		Assert.True(RunUntil(() => !lFortrex.HasDestination() && lBody.velocity == Vector3.zero, 15f));
		Assert.True(Vector3.Distance(lFortrex.transform.position, aPoint) < 1.5f, "stopped at " + lFortrex.transform.position + ", tapped " + aPoint);
	}

	/// <summary>Drives the vehicle by a tap on the ground this far beside the first mission cube of the map.</summary>
	static void DriveToMission(WorldZone aZone, float aDistance)
	{
		DriveTo(aZone.m_SpawnManager.MissionSpawnList[0].transform.position + new Vector3(aDistance, 0f, 0f));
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

	/// <summary>
	/// The world map as its scene holds it (see BuildMapObjects) with Knightonia behind its gate, and Lance's vehicle zone,
	/// whose knight gate stands 40 units left of Knightonia's, both built each time the level loads.
	/// </summary>
	static WorldZone BuildMapWithVehicleZone()
	{
		WorldZone lZone = null;
		PlayerLoopStandIn.LevelLoaded += aLevel =>
		{
			if (aLevel != EScene.WorldMap.ToString()) return;
			lZone = BuildMapObjects(EZone.Knightonia, "Knightonia");
			GameObject lVehicleZone = new GameObject(EZone.VehicleLance.ToString());
			lVehicleZone.transform.position = new Vector3(-40f, 0f, 0f);
			WorldZone lVehicle = lVehicleZone.AddComponent<WorldZone>();
			lVehicle.m_Zone = EZone.VehicleLance;
			BuildGate(lVehicle, "VehicleLance", EKnightType.Lance);
			// Listed ahead of Knightonia: the HUD points at the last story zone unlocked or, with none, at the list's last zone.
			MonoSingleton<WorldMapManager>.Instance.m_Zones.Insert(0, lVehicle);
		};
		Screens.ChangeLevel(EScene.WorldMap, true, null, true, false, true);
		Assert.True(RunUntil(() => lZone != null, 10f));
		Run(2f);
		return lZone;
	}

	/// <summary>The player drives short of the gate at aGateX, then taps past it: the vehicle drives into the gate's trigger, which shows its requirement screen.</summary>
	static T ShowRequirement<T>(float aGateX) where T : UIScreen
	{
		DriveTo(new Vector3(aGateX, 0f, GATE_Z - 12f));
		Run(1.5f);
		InputStandIn.Touch(Camera.main.WorldToScreenPoint(new Vector3(aGateX, 0f, GATE_Z + 6f)));
		T lScreen = null;
		Assert.True(RunUntil(() => (lScreen = Shown<T>()) != null, 10f));
		Run(0.5f);
		return lScreen;
	}

	/// <summary>The screen's own Back button.</summary>
	static void PressBack(UIScreen aScreen)
	{
		Assert.True(aScreen.GetComponentsInChildren<UnityEngine.UI.Button>().First(b => b.name == "Back").Press());
		Run(0.5f);
	}

	/// <summary>Lance's knight gate, which holds its hologram at the gate from its wake while locked.</summary>
	static GateZone LockedVehicleGate()
	{
		GateZone lGate = MonoSingleton<WorldMapManager>.Instance.m_Zones[0].m_ZoneRequirement.m_GateZone;
		Assert.True(lGate.m_Hologram.activeSelf);
		Assert.Equal(lGate.transform.position, lGate.m_Hologram.transform.position);
		return lGate;
	}

	// Knightonia's gate refuses until mission 1 is won, then its Unlock opens the zone, the gate's hologram fades away and
	// the zone is saved; Lance's vehicle zone refuses while his vehicle is not built, then opens once it is.
	[Fact]
	public void ZoneUnlocksWhenItsRequirementsAreMetAndIsSaved()
	{
		LoadPowers();
		MonoSingleton<ProgressionManager>.Instance.UnlockCharacter(EKnightType.Lance);
		WorldZone lZone = BuildMapWithVehicleZone();
		ZoneProgressionManager lZones = MonoSingleton<ProgressionManager>.Instance.ZoneProgression;
		Assert.False(lZone.Unlocked);
		LockedVehicleGate();

		// Mission 1 not won yet: the unlock stays refused.
		ZoneRequirementScreen lScreen = ShowRequirement<ZoneRequirementScreen>(0f);
		Assert.True(lScreen.m_LockIcon.activeSelf);
		Assert.False(lScreen.UnlockButton.Press());
		PressBack(lScreen);

		// Lance is there but not his vehicle: its zone refuses too.
		ZoneRequirementVehicleScreen lVehicleScreen = ShowRequirement<ZoneRequirementVehicleScreen>(-40f);
		Assert.True(lVehicleScreen.CharacterCheckbox.activeSelf);
		Assert.False(lVehicleScreen.VehicleCheckbox.activeSelf);
		Assert.True(lVehicleScreen.LockIcon.activeSelf);
		Assert.False(lVehicleScreen.UnlockButton.Press());
		PressBack(lVehicleScreen);

		MissionData lMission = Load<MissionData>("Battle/Mission01");
		MonoSingleton<ProgressionManager>.Instance.CompleteMission(lMission.Id, lMission.MissionOrder);
		lScreen = ShowRequirement<ZoneRequirementScreen>(0f);
		GateZone lGate = lZone.m_ZoneRequirement.m_GateZone;
		GameObject lHologram = lGate.m_Hologram;
		Assert.NotNull(lHologram);
		List<EZone> lUnlocked = new List<EZone>();
		lZones.OnZoneUnlocked += lUnlocked.Add;
		Assert.True(lScreen.UnlockButton.Press());
		Run(0.5f);
		Assert.Null(Shown<ZoneRequirementScreen>());
		Assert.True(lZone.Unlocked);
		Assert.True(lZones.IsZoneUnlocked(EZone.Knightonia));
		Assert.Equal(new[] { EZone.Knightonia }, lUnlocked);
		Assert.False(lGate.m_LockGO.activeSelf);
		Run(lGate.m_WaitingTimeFade + 0.5f);
		Assert.True(lHologram == null);

		// Saved: the next start (the map left) loads it.
		NavigationTests.Tap("Back", 2f);
		Assert.Equal(EScene.MainMenu, Screens.CurrentLevel);
		SaveAndReload();
		Assert.True(MonoSingleton<ProgressionManager>.Instance.ZoneProgression.IsZoneUnlocked(EZone.Knightonia));
		Assert.False(MonoSingleton<ProgressionManager>.Instance.ZoneProgression.IsZoneUnlocked(EZone.VehicleLance));
		Assert.False(MonoSingleton<ProgressionManager>.Instance.ZoneProgression.IsZoneUnlocked(EZone.Rockland));

		// Lance's vehicle built in the garage, back on the map: his gate's Unlock plays its unlock FX and leaves its go arrow
		// at the gate, and a ground tap drives the vehicle again.
		for (int i = 1; i <= 3; i++)
			for (int n = 0; n < 5; n++) MonoSingleton<InventoryManager>.Instance.AddBlueprintToInventory(Load<Blueprint>("Blueprints/LanceVehiclePart" + i), EEconomyEventLocation.LoadSaveGame);
		GarageTests.BuildGarageOnLoad();
		NavigationTests.Tap("FortrexButton");
		NavigationTests.Tap("Garage");
		Assert.True(RunUntil(() => Shown<GarageScreen>() != null && MonoSingleton<GarageManager>.Instance.CurrentVehicule != null, 5f));
		Assert.True(Shown<GarageScreen>().m_NextVehicle.Press());
		GarageTests.BuildShownVehicle();
		Assert.True(Shown<GarageScreen>().m_BackButton.Press());
		Assert.True(RunUntil(() => Shown<MainMenuUI>() != null, 5f));
		NavigationTests.Tap("Play");
		Assert.True(RunUntil(() => MonoSingleton<WorldMapManager>.IsInstantiated, 10f));
		Run(2f);
		GateZone lVehicleGate = LockedVehicleGate();
		Assert.True(ShowRequirement<ZoneRequirementVehicleScreen>(-40f).UnlockButton.Press());
		Run(0.5f);
		Assert.True(MonoSingleton<ProgressionManager>.Instance.ZoneProgression.IsZoneUnlocked(EZone.VehicleLance));
		Assert.Equal(lVehicleGate.transform.position, GameObject.Find("ZONE_GATE_UNLOCK_LANCE").transform.position);
		Assert.Equal(lVehicleGate.transform.position, lVehicleGate.m_GoArrow.transform.position);
		DriveTo(new Vector3(-40f, 0f, GATE_Z - 12f));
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

using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using FrimaEngine;
using UnityEngine;
using Xunit;

public class SaveTests : GameTest, IClassFixture<ServerFixture>
{
	readonly ServerFixture mServer;

	public SaveTests(ServerFixture aServer) { mServer = aServer; }

	/// <summary>The whole start, with the design bundles opened from the build output.</summary>
	void Boot()
	{
		OpenBundles("DesignBalancing/DailyBonus", "DesignBalancing/Item", "DesignBalancing/Loot", "DesignBalancing/Mission", "DesignBalancing/Progression",
			"DesignBalancing/RandomBattle", "DesignBalancing/Zone", "Power/Design/Data");
		Program.Boot(mPersistentPath, mServer.Url);
	}

	string SavePath { get { return Path.Combine(mPersistentPath, LocalStorage.SAVE_FILE_NAME); } }

	/// <summary>The save on the device, read back as the game reads it (throws if unreadable).</summary>
	static byte[] ReadLocalSave(out SaveGameData aData)
	{
		byte[] lBytes = null;
		new LocalStorage().Read((aResult, aBytes) => lBytes = aBytes);
		using (BinaryReader lReader = new BinaryReader(new MemoryStream(lBytes)))
		{
			aData = new SaveGameSerializer().ReadSaveData(lReader);
		}
		return lBytes;
	}

	[Fact]
	public void SignedInProgressSurvivesRestartAndReachesServer()
	{
		Boot();
		Assert.True(RunUntil(() => File.Exists(SavePath), 60f));
		LegoIdManager lLegoId = MonoSingleton<LegoIdManager>.Instance;
		LEGOSDKFacade.Instance.StandInSignIn("Ann");
		Assert.True(RunUntil(() => lLegoId.Token != string.Empty, 10f));

		MonoSingleton<ProgressionManager>.Instance.CompleteMission(7, 3);
		MonoSingleton<OptionsManager>.Instance.SaveSettings();
		SaveGameData lSaved;
		byte[] lLocal = ReadLocalSave(out lSaved);
		Assert.Contains(7, lSaved.m_ProgressionData.m_CompletedMissionIdList);

		HttpClient lClient = new HttpClient();
		lClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + lLegoId.Token);
		string lCloud = null;
		Assert.True(RunUntil(() => (lCloud = lClient.GetStringAsync(mServer.Url + "/api/save").ContinueWith(t => t.IsFaulted ? "" : t.Result).Result).Contains("\"statusCode\":0"), 10f));
		Assert.Equal(lLocal, Convert.FromBase64String(JsonDocument.Parse(lCloud).RootElement.GetProperty("data").GetString()));

		PlayerLoopStandIn.Reset();
		Boot();
		Assert.True(RunUntil(() => MonoSingleton<ProgressionManager>.Instance.IsMissionCompleted(7), 60f));
		Assert.Equal(3, MonoSingleton<ProgressionManager>.Instance.HighestCompletedMissionOrder);
	}

	[Theory]
	[InlineData(new byte[] { 1, 2, 3 })]	// unreadable file header
	[InlineData(new byte[] { 0, 12, 0, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0 })]	// a save cut short
	[InlineData(new byte[] { 0, 4, 0, 0, 0, 99, 0, 0, 0 })]	// unknown save version
	public void CorruptedSaveShowsPopupThenFreshSave(byte[] aFile)
	{
		File.WriteAllBytes(SavePath, aFile);
		Boot();
		string lDesc = I2.Loc.LocalizationManager.GetTermTranslation("LoadGameErrorPopup/Desc");
		Assert.True(RunUntil(() => SignInTests.ShownPopupText() == lDesc, 60f));

		Assert.True(Program.Tap("OK"));
		Run(0.5f);
		SaveGameData lData;
		ReadLocalSave(out lData);
		Assert.Empty(lData.m_ProgressionData.m_CompletedMissionIdList);
	}

	[Fact]
	public void SerializerRoundTripsEverySection()
	{
		PersistentTimer lTimer = new PersistentTimer("T");
		lTimer.Start(TimeSpan.FromMinutes(5));
		EquipmentBlueprint lBlueprint = ScriptableObject.CreateInstance<EquipmentBlueprint>();
		lBlueprint.m_Knight = EKnightType.Macy;
		lBlueprint.m_SlotType = EBlueprintEquipmentSlotType.Helmet;
		lBlueprint.m_ItemId = "helm";
		lBlueprint.m_ItemName = "Helm";

		SaveGameData lData = new SaveGameData { m_SaveTimeStamp = new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc), m_WorldMapFortrexPosition = new Vector3(1, 2, 3) };
		ProgressionSaveData lP = new ProgressionSaveData { m_EarnedXP = 40, m_IsChargeAttackUnlocked = true, m_PlayerParty = new List<EKnightType> { EKnightType.Clay, EKnightType.Lance },
			m_HighestCompletedMissionOrder = 2, m_CompletedMissionIdList = new List<int> { 1, 5 }, m_CompletedRandomMissionIdList = new List<int> { 9 }, m_DailyBonusStep = (EDailyBonusStep)1,
			m_DailyBonusChoosedChest = 2, m_DailyBonusTimer = lTimer, m_DailyBonusTutorialDone = true, m_UnlockCharacter = new List<EKnightType> { EKnightType.Clay, EKnightType.Axl } };
		lP.m_PowerProgression.m_PowerProgressionList = new List<PowerProgressionData> { new PowerProgressionData { m_Power = (EPower)3, m_StartCount = 4 } };
		lP.m_PowerProgression.m_ScanEnergy = 2.5f;
		lP.m_PowerProgression.m_LastEnergyCheck = 1234;
		lP.m_EquipmentProgression.m_EquipmentKnightData = new List<EquipmentProgressionKnightData> { new EquipmentProgressionKnightData { m_KnightType = 1,
			m_EquipmentData = new List<EquipmentData> { new EquipmentData { m_Level = 3, m_BlueprintCostPaidForNextTier = true, m_IsUpgradeReadyToCollect = true, m_UpgradeTimer = lTimer } } } };
		lP.m_GarageProgression.m_VehicleProgression = new List<VehicleProgressionSaveData> { new VehicleProgressionSaveData { m_Knight = EKnightType.Aaron,
			m_VehiclePartProgression = new[] { new VehiclePartProgressionSaveData { m_Level = 2, m_IsBuilded = true, m_IsPlacedOnVehicle = true, m_UpgradeTimer = lTimer } } } };
		lP.m_ZoneProgression.m_AllZoneProgression = new[] { new SingleZoneProgressionSaveData { m_IsZoneUnlocked = true, m_IsTouchPointReady = true } };
		lP.m_ZoneProgression.m_TouchPointVideoTimer = lTimer;
		lP.m_ZoneProgression.m_FirstTimesSerialized = true;
		lP.m_PowerQuestProgressionSaveData.m_PowerQuestStatusList = new[] { (PowerQuestStatus)1 };
		lP.m_BossProgression.m_BossBeaten = new List<EEnemy> { (EEnemy)5, (EEnemy)6 };
		lP.m_BossProgression.m_LastWeeklyBossTime = 1.5;
		lP.m_BossProgression.m_CurrentWeeklyBossTime = 2.5;
		lP.m_BossProgression.m_CurrentWeeklyBoss = (EEnemy)6;
		lP.m_BossProgression.m_IsCurrentWeeklyBossBeaten = true;
		lData.m_ProgressionData = lP;
		lData.m_InventoryData = new InventoryData { m_EarnedMemoryBits = 50, m_SpentMemoryBits = 20, m_EquippedPowerList = new[] { (EPower)3, (EPower)4 },
			m_BlueprintData = new List<BlueprintData> { new BlueprintData { m_Blueprint = lBlueprint, m_StackCount = 2 } } };
		lData.m_OptionsData = new OptionsData { m_MusicVolume = 0.1f, m_FXVolume = 0.2f, m_VOVolume = 0.3f, m_LanguageCode = "fr" };
		lData.m_TutorialData = new TutorialData { m_IsTutorialActive = true, m_CurrentTutorialStepIndex = 4, m_CompletedTutorialStep = new List<ETutorialStep> { (ETutorialStep)2 } };
		lData.m_AnalyticsData = new AnalyticsData { m_LastGameSessionNumber = 8, m_LastGameSessionTotalDuration = 99.5 };

		SaveGameSerializer lSerializer = new SaveGameSerializer();
		MemoryStream lFirst = new MemoryStream(), lSecond = new MemoryStream();
		lSerializer.WriteSaveData(new BinaryWriter(lFirst), lData);
		lFirst.Position = 0;
		SaveGameData lRead = lSerializer.ReadSaveData(new BinaryReader(lFirst));
		lSerializer.WriteSaveData(new BinaryWriter(lSecond), lRead);

		Assert.True(lRead.m_Initialized);
		Assert.Equal(lFirst.ToArray(), lSecond.ToArray());
		Blueprint lReadBlueprint = lRead.m_InventoryData.m_BlueprintData[0].m_Blueprint;
		Assert.Equal((EKnightType.Macy, EBlueprintEquipmentSlotType.Helmet, "helm"), (lReadBlueprint.m_Knight, ((EquipmentBlueprint)lReadBlueprint).m_SlotType, lReadBlueprint.m_ItemId));
	}
}

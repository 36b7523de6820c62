using System;
using System.Collections.Generic;
using System.IO;
using FrimaEngine;
using UnityEngine;

/// <summary>
/// The binary form of the save. WriteBinary gathers the live state of the managers into a
/// SaveGameData (the reverse of SaveManager.ApplySaveDataToManager) and writes every section;
/// ReadSaveData reads one back. Layout: format version (int), time stamp (DateTime.ToBinary),
/// then progression, vehicle position, inventory, options, tutorial and analytics, in the order
/// of SaveGameData. Lists are a count then their items; a timer is its name, version and own
/// WriteBinary; a blueprint is its type, knight, slot or part, id and name.
/// </summary>
public class SaveGameSerializer
{
	public const int SAVE_VERSION = 1;

	#region Gather
	public SaveGameData CreateSaveGameData()
	{
		SaveGameData lData = new SaveGameData();
		lData.m_Initialized = true;
		lData.m_SaveVersion = SAVE_VERSION;
		lData.m_SaveTimeStamp = DateTime.UtcNow;

		ProgressionManager lProg = MonoSingleton<ProgressionManager>.Instance;
		ProgressionSaveData lP = new ProgressionSaveData();
		lP.m_EarnedXP = lProg.EarnedXP;
		lP.m_IsChargeAttackUnlocked = lProg.IsChargeAttackUnlocked;
		lP.m_PlayerParty = new List<EKnightType>(lProg.GetParty());
		lP.m_HighestCompletedMissionOrder = lProg.HighestCompletedMissionOrder;
		lP.m_CompletedMissionIdList = new List<int>(lProg.CompletedMissionList);
		lP.m_CompletedRandomMissionIdList = new List<int>(lProg.CompletedRandomMissionList);
		lP.m_DailyBonusStep = lProg.m_DailyBonusStep;
		lP.m_DailyBonusChoosedChest = lProg.m_DailyBonusChoosedChest;
		lP.m_DailyBonusTimer = lProg.m_DailyBonusTimer;
		lP.m_DailyBonusTutorialDone = lProg.m_DailyBonusTutorialDone;
		lP.m_UnlockCharacter = new List<EKnightType>(lProg.GetUnlockedPlayerList());

		PowerProgressionManager lPowers = ProgressionManager.PowerProgressionManager;
		lP.m_PowerProgression.m_PowerProgressionList = new List<PowerProgressionData>();
		foreach (EPower lPower in lPowers.UnlockedPower)
		{
			PowerProgression lProgression = lPowers.GetProgression(lPower);
			lP.m_PowerProgression.m_PowerProgressionList.Add(new PowerProgressionData { m_Power = lPower, m_StartCount = lProgression != null ? lProgression.StarCount : 0 });
		}
		// Reading ScanEnergy brings the refill up to now, so now is the last energy check.
		lP.m_PowerProgression.m_ScanEnergy = lPowers.ScanEnergy;
		lP.m_PowerProgression.m_LastEnergyCheck = UnbiasedTime.Instance.Now().ToBinary();

		lP.m_EquipmentProgression.m_EquipmentKnightData = new List<EquipmentProgressionKnightData>();
		foreach (EKnightType lKnight in Enum.GetValues(typeof(EKnightType)))
		{
			KnightEquipmentProgression lKnightProg = lKnight == EKnightType.None ? null : lProg.EquipmentProgression.GetKnightProgression(lKnight);
			if (lKnightProg == null || !lKnightProg.IsInitialized)
			{
				continue;
			}
			EquipmentProgressionKnightData lKnightData = new EquipmentProgressionKnightData { m_KnightType = (int)lKnight, m_EquipmentData = new List<EquipmentData>() };
			foreach (KnightEquipmentProgressionData lSlot in lKnightProg.ProgressionByEquipmentSlot)
			{
				lKnightData.m_EquipmentData.Add(new EquipmentData { m_Level = lSlot.Level, m_BlueprintCostPaidForNextTier = lSlot.BlueprintCostPaidForNextTier, m_IsUpgradeReadyToCollect = lSlot.IsUpgradeReadyToCollect, m_UpgradeTimer = lSlot.UpgradeTimer });
			}
			lP.m_EquipmentProgression.m_EquipmentKnightData.Add(lKnightData);
		}

		lP.m_GarageProgression.m_VehicleProgression = new List<VehicleProgressionSaveData>();
		foreach (VehiculeProgression lVehicle in lProg.GarageProgression.m_VehicleProgressionByKnight ?? new List<VehiculeProgression>())
		{
			VehiclePartProgressionSaveData[] lParts = lVehicle.m_Parts.ConvertAll(p => new VehiclePartProgressionSaveData { m_Level = p.CurrentLevel, m_IsBuilded = p.IsBuilded, m_IsPlacedOnVehicle = p.IsPlacedOnVehicule, m_UpgradeTimer = p.UpgradeTimer }).ToArray();
			lP.m_GarageProgression.m_VehicleProgression.Add(new VehicleProgressionSaveData { m_Knight = lVehicle.m_KnightType, m_VehiclePartProgression = lParts });
		}

		ZoneProgressionManager lZones = lProg.ZoneProgression;
		int lZoneCount = lZones.m_ActiveTouchPointZone != null ? lZones.m_ActiveTouchPointZone.Length : 0;
		lP.m_ZoneProgression.m_AllZoneProgression = new SingleZoneProgressionSaveData[lZoneCount];
		for (int i = 0; i < lZoneCount; i++)
		{
			lP.m_ZoneProgression.m_AllZoneProgression[i].m_IsZoneUnlocked = lZones.IsZoneUnlocked((EZone)i);
			lP.m_ZoneProgression.m_AllZoneProgression[i].m_IsTouchPointReady = lZones.m_ActiveTouchPointZone[i];
		}
		lP.m_ZoneProgression.m_TouchPointVideoTimer = lZones.m_TouchPointVideoTimer;
		lP.m_ZoneProgression.m_FirstTimesSerialized = lZones.m_FirstTimeSerialized;

		PowerQuestProgression[] lQuests = lProg.PowerQuestProgression != null ? lProg.PowerQuestProgression.m_PowerQuestProgressions : null;
		lP.m_PowerQuestProgressionSaveData.m_PowerQuestStatusList = lQuests == null ? new PowerQuestStatus[0] : Array.ConvertAll(lQuests, q => q.m_Status);

		BossProgressionManager lBoss = lProg.BossProgressionManager;
		lP.m_BossProgression.m_BossBeaten = lBoss.m_BossesBeaten != null ? new List<EEnemy>(lBoss.m_BossesBeaten) : new List<EEnemy>();
		lP.m_BossProgression.m_LastWeeklyBossTime = lBoss.m_LastWeeklyBossTime;
		lP.m_BossProgression.m_CurrentWeeklyBossTime = lBoss.m_CurrentWeeklyBossTime;
		lP.m_BossProgression.m_CurrentWeeklyBoss = lBoss.m_CurrentWeeklyBoss;
		lP.m_BossProgression.m_IsCurrentWeeklyBossBeaten = lBoss.m_IsCurrentWeeklyBossBeaten;
		lData.m_ProgressionData = lP;

		lData.m_WorldMapFortrexPosition = MonoSingleton<NavigationManager>.Instance.m_FortrexPos;
		lData.m_InventoryData = MonoSingleton<InventoryManager>.Instance.ToInventoryData();

		Options lOptions = MonoSingleton<OptionsManager>.Instance.Options;
		lData.m_OptionsData.m_MusicVolume = lOptions.MusicVolume;
		lData.m_OptionsData.m_FXVolume = lOptions.FXVolume;
		lData.m_OptionsData.m_VOVolume = lOptions.VOVolume;
		lData.m_OptionsData.m_LanguageCode = lOptions.LanguageCode;

		TutorialManager lTutorial = MonoSingleton<TutorialManager>.Instance;
		lData.m_TutorialData.m_IsTutorialActive = lTutorial.IsTutorialActive;
		lData.m_TutorialData.m_CurrentTutorialStepIndex = lTutorial.CurrentTutorialStepIndex;
		lData.m_TutorialData.m_CompletedTutorialStep = new List<ETutorialStep>(lTutorial.CompletedSingleTutorialStep);

		AnalyticsManager lAnalytics = MonoSingleton<AnalyticsManager>.Instance;
		lData.m_AnalyticsData.m_LastGameSessionNumber = lAnalytics.GameSessionNumber;
		lData.m_AnalyticsData.m_LastGameSessionTotalDuration = lAnalytics.GetNewGameSessionTotalDuration();
		return lData;
	}
	#endregion

	#region Write
	public void WriteBinary(BinaryWriter aWriter)
	{
		WriteSaveData(aWriter, CreateSaveGameData());
	}

	public void WriteSaveData(BinaryWriter aW, SaveGameData aData)
	{
		aW.Write(SAVE_VERSION);
		aW.Write(aData.m_SaveTimeStamp.ToBinary());

		ProgressionSaveData lP = aData.m_ProgressionData;
		aW.Write(lP.m_EarnedXP);
		aW.Write(lP.m_IsChargeAttackUnlocked);
		WriteList(aW, lP.m_PlayerParty, k => aW.Write((int)k));
		aW.Write(lP.m_HighestCompletedMissionOrder);
		WriteList(aW, lP.m_CompletedMissionIdList, aW.Write);
		WriteList(aW, lP.m_CompletedRandomMissionIdList, aW.Write);
		aW.Write((int)lP.m_DailyBonusStep);
		aW.Write(lP.m_DailyBonusChoosedChest);
		WriteTimer(aW, lP.m_DailyBonusTimer);
		aW.Write(lP.m_DailyBonusTutorialDone);
		WriteList(aW, lP.m_UnlockCharacter, k => aW.Write((int)k));

		WriteList(aW, lP.m_PowerProgression.m_PowerProgressionList, p => { aW.Write((int)p.m_Power); aW.Write(p.m_StartCount); });
		aW.Write(lP.m_PowerProgression.m_ScanEnergy);
		aW.Write(lP.m_PowerProgression.m_LastEnergyCheck);

		WriteList(aW, lP.m_EquipmentProgression.m_EquipmentKnightData, k =>
		{
			aW.Write(k.m_KnightType);
			WriteList(aW, k.m_EquipmentData, e => { aW.Write(e.m_Level); aW.Write(e.m_BlueprintCostPaidForNextTier); aW.Write(e.m_IsUpgradeReadyToCollect); WriteTimer(aW, e.m_UpgradeTimer); });
		});

		WriteList(aW, lP.m_GarageProgression.m_VehicleProgression, v =>
		{
			aW.Write((int)v.m_Knight);
			WriteList(aW, v.m_VehiclePartProgression, p => { aW.Write(p.m_Level); aW.Write(p.m_IsBuilded); aW.Write(p.m_IsPlacedOnVehicle); WriteTimer(aW, p.m_UpgradeTimer); });
		});

		WriteList(aW, lP.m_ZoneProgression.m_AllZoneProgression, z => { aW.Write(z.m_IsZoneUnlocked); aW.Write(z.m_IsTouchPointReady); });
		WriteTimer(aW, lP.m_ZoneProgression.m_TouchPointVideoTimer);
		aW.Write(lP.m_ZoneProgression.m_FirstTimesSerialized);

		WriteList(aW, lP.m_PowerQuestProgressionSaveData.m_PowerQuestStatusList, s => aW.Write((int)s));

		BossProgressionSaveData lB = lP.m_BossProgression;
		WriteList(aW, lB.m_BossBeaten, e => aW.Write((int)e));
		aW.Write(lB.m_LastWeeklyBossTime);
		aW.Write(lB.m_CurrentWeeklyBossTime);
		aW.Write((int)lB.m_CurrentWeeklyBoss);
		aW.Write(lB.m_IsCurrentWeeklyBossBeaten);

		aW.Write(aData.m_WorldMapFortrexPosition.x);
		aW.Write(aData.m_WorldMapFortrexPosition.y);
		aW.Write(aData.m_WorldMapFortrexPosition.z);

		InventoryData lI = aData.m_InventoryData;
		aW.Write(lI.m_EarnedMemoryBits);
		aW.Write(lI.m_SpentMemoryBits);
		WriteList(aW, lI.m_EquippedPowerList, p => aW.Write((int)p));
		WriteList(aW, lI.m_BlueprintData, b => { WriteBlueprint(aW, b.m_Blueprint); aW.Write(b.m_StackCount); });

		aW.Write(aData.m_OptionsData.m_MusicVolume);
		aW.Write(aData.m_OptionsData.m_FXVolume);
		aW.Write(aData.m_OptionsData.m_VOVolume);
		aW.Write(aData.m_OptionsData.m_LanguageCode ?? string.Empty);

		aW.Write(aData.m_TutorialData.m_IsTutorialActive);
		aW.Write(aData.m_TutorialData.m_CurrentTutorialStepIndex);
		WriteList(aW, aData.m_TutorialData.m_CompletedTutorialStep, s => aW.Write((int)s));

		aW.Write(aData.m_AnalyticsData.m_LastGameSessionNumber);
		aW.Write(aData.m_AnalyticsData.m_LastGameSessionTotalDuration);
	}

	static void WriteList<T>(BinaryWriter aW, IList<T> aList, Action<T> aWriteItem)
	{
		aW.Write(aList != null ? aList.Count : 0);
		if (aList != null)
		{
			foreach (T lItem in aList)
			{
				aWriteItem(lItem);
			}
		}
	}

	static void WriteTimer(BinaryWriter aW, PersistentTimer aTimer)
	{
		aW.Write(aTimer != null);
		if (aTimer != null)
		{
			aW.Write(aTimer.TimerName ?? string.Empty);
			aW.Write(aTimer.CurVersion);
			aTimer.WriteBinary(aW);
		}
	}

	static void WriteBlueprint(BinaryWriter aW, Blueprint aBlueprint)
	{
		VehicleBlueprint lVehicle = aBlueprint as VehicleBlueprint;
		EquipmentBlueprint lEquipment = aBlueprint as EquipmentBlueprint;
		aW.Write((int)aBlueprint.m_BlueprintType);
		aW.Write((int)aBlueprint.m_Knight);
		aW.Write(lVehicle != null ? (int)lVehicle.m_VehiclePartType : lEquipment != null ? (int)lEquipment.m_SlotType : -1);
		aW.Write(aBlueprint.m_ItemId ?? string.Empty);
		aW.Write(aBlueprint.m_ItemName ?? string.Empty);
	}
	#endregion

	#region Read
	public SaveGameData ReadSaveData(BinaryReader aR)
	{
		SaveGameData lData = new SaveGameData();
		lData.m_SaveVersion = aR.ReadInt32();
		if (lData.m_SaveVersion != SAVE_VERSION)
		{
			throw new InvalidDataException("Unknown save version " + lData.m_SaveVersion);
		}
		lData.m_SaveTimeStamp = DateTime.FromBinary(aR.ReadInt64());

		ProgressionSaveData lP = new ProgressionSaveData();
		lP.m_EarnedXP = aR.ReadInt32();
		lP.m_IsChargeAttackUnlocked = aR.ReadBoolean();
		lP.m_PlayerParty = ReadList(aR, () => (EKnightType)aR.ReadInt32());
		lP.m_HighestCompletedMissionOrder = aR.ReadInt32();
		lP.m_CompletedMissionIdList = ReadList(aR, aR.ReadInt32);
		lP.m_CompletedRandomMissionIdList = ReadList(aR, aR.ReadInt32);
		lP.m_DailyBonusStep = (EDailyBonusStep)aR.ReadInt32();
		lP.m_DailyBonusChoosedChest = aR.ReadInt32();
		lP.m_DailyBonusTimer = ReadTimer(aR);
		lP.m_DailyBonusTutorialDone = aR.ReadBoolean();
		lP.m_UnlockCharacter = ReadList(aR, () => (EKnightType)aR.ReadInt32());

		lP.m_PowerProgression.m_PowerProgressionList = ReadList(aR, () => new PowerProgressionData { m_Power = (EPower)aR.ReadInt32(), m_StartCount = aR.ReadInt32() });
		lP.m_PowerProgression.m_ScanEnergy = aR.ReadSingle();
		lP.m_PowerProgression.m_LastEnergyCheck = aR.ReadInt64();

		lP.m_EquipmentProgression.m_EquipmentKnightData = ReadList(aR, () => new EquipmentProgressionKnightData
		{
			m_KnightType = aR.ReadInt32(),
			m_EquipmentData = ReadList(aR, () => new EquipmentData { m_Level = aR.ReadInt32(), m_BlueprintCostPaidForNextTier = aR.ReadBoolean(), m_IsUpgradeReadyToCollect = aR.ReadBoolean(), m_UpgradeTimer = ReadTimer(aR) })
		});

		lP.m_GarageProgression.m_VehicleProgression = ReadList(aR, () => new VehicleProgressionSaveData
		{
			m_Knight = (EKnightType)aR.ReadInt32(),
			m_VehiclePartProgression = ReadList(aR, () => new VehiclePartProgressionSaveData { m_Level = aR.ReadInt32(), m_IsBuilded = aR.ReadBoolean(), m_IsPlacedOnVehicle = aR.ReadBoolean(), m_UpgradeTimer = ReadTimer(aR) }).ToArray()
		});

		lP.m_ZoneProgression.m_AllZoneProgression = ReadList(aR, () => new SingleZoneProgressionSaveData { m_IsZoneUnlocked = aR.ReadBoolean(), m_IsTouchPointReady = aR.ReadBoolean() }).ToArray();
		lP.m_ZoneProgression.m_TouchPointVideoTimer = ReadTimer(aR);
		lP.m_ZoneProgression.m_FirstTimesSerialized = aR.ReadBoolean();

		lP.m_PowerQuestProgressionSaveData.m_PowerQuestStatusList = ReadList(aR, () => (PowerQuestStatus)aR.ReadInt32()).ToArray();

		lP.m_BossProgression.m_BossBeaten = ReadList(aR, () => (EEnemy)aR.ReadInt32());
		lP.m_BossProgression.m_LastWeeklyBossTime = aR.ReadDouble();
		lP.m_BossProgression.m_CurrentWeeklyBossTime = aR.ReadDouble();
		lP.m_BossProgression.m_CurrentWeeklyBoss = (EEnemy)aR.ReadInt32();
		lP.m_BossProgression.m_IsCurrentWeeklyBossBeaten = aR.ReadBoolean();
		lData.m_ProgressionData = lP;

		lData.m_WorldMapFortrexPosition = new Vector3(aR.ReadSingle(), aR.ReadSingle(), aR.ReadSingle());

		lData.m_InventoryData.m_EarnedMemoryBits = aR.ReadUInt32();
		lData.m_InventoryData.m_SpentMemoryBits = aR.ReadUInt32();
		lData.m_InventoryData.m_EquippedPowerList = ReadList(aR, () => (EPower)aR.ReadInt32()).ToArray();
		lData.m_InventoryData.m_BlueprintData = ReadList(aR, () => new BlueprintData { m_Blueprint = ReadBlueprint(aR), m_StackCount = aR.ReadInt32() });

		lData.m_OptionsData.m_MusicVolume = aR.ReadSingle();
		lData.m_OptionsData.m_FXVolume = aR.ReadSingle();
		lData.m_OptionsData.m_VOVolume = aR.ReadSingle();
		lData.m_OptionsData.m_LanguageCode = aR.ReadString();

		lData.m_TutorialData.m_IsTutorialActive = aR.ReadBoolean();
		lData.m_TutorialData.m_CurrentTutorialStepIndex = aR.ReadInt32();
		lData.m_TutorialData.m_CompletedTutorialStep = ReadList(aR, () => (ETutorialStep)aR.ReadInt32());

		lData.m_AnalyticsData.m_LastGameSessionNumber = aR.ReadInt64();
		lData.m_AnalyticsData.m_LastGameSessionTotalDuration = aR.ReadDouble();
		lData.m_Initialized = true;
		return lData;
	}

	static List<T> ReadList<T>(BinaryReader aR, Func<T> aReadItem)
	{
		int lCount = aR.ReadInt32();
		List<T> lList = new List<T>(lCount);
		for (int i = 0; i < lCount; i++)
		{
			lList.Add(aReadItem());
		}
		return lList;
	}

	static PersistentTimer ReadTimer(BinaryReader aR)
	{
		if (!aR.ReadBoolean())
		{
			return new PersistentTimer();
		}
		PersistentTimer lTimer = new PersistentTimer(aR.ReadString());
		lTimer.ReadBinary(aR, aR.ReadInt32());
		return lTimer;
	}

	/// <summary>A blueprint stack is known by its type, knight and slot (see InventoryManager).</summary>
	static Blueprint ReadBlueprint(BinaryReader aR)
	{
		EBlueprintType lType = (EBlueprintType)aR.ReadInt32();
		EKnightType lKnight = (EKnightType)aR.ReadInt32();
		int lSlot = aR.ReadInt32();
		Blueprint lBlueprint;
		if (lType == EBlueprintType.Vehicle)
		{
			VehicleBlueprint lVehicle = ScriptableObject.CreateInstance<VehicleBlueprint>();
			lVehicle.m_VehiclePartType = (EBlueprintVehiclePartType)lSlot;
			lBlueprint = lVehicle;
		}
		else
		{
			EquipmentBlueprint lEquipment = ScriptableObject.CreateInstance<EquipmentBlueprint>();
			lEquipment.m_SlotType = (EBlueprintEquipmentSlotType)lSlot;
			lBlueprint = lEquipment;
		}
		lBlueprint.m_Knight = lKnight;
		lBlueprint.m_ItemId = aR.ReadString();
		lBlueprint.m_ItemName = aR.ReadString();
		return lBlueprint;
	}
	#endregion
}

/*
 * CreateSaveGameData copies state out of ProgressionManager and its power, equipment, garage,
 * zone, power quest and boss parts, and out of the navigation, inventory, options, tutorial and
 * analytics managers, into plain save structures. WriteSaveData writes those structures field by
 * field. ReadSaveData reads the same fields in the same order into a new SaveGameData and does not
 * touch any manager. The stream has no field tags or lengths, so each field added, removed,
 * reordered or retyped on one side has to be matched on the other, and the version check throws on
 * any other version. The paired helpers for lists, timers and blueprints fix the shared encodings.
 */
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
	/// <summary>
	/// The only version ReadSaveData accepts; it is the first int written and the first int
	/// checked.
	/// </summary>
	private const int SAVE_VERSION = 1;

	#region Gather
	private SaveGameData CreateSaveGameData()
	{
		SaveGameData lData = new SaveGameData();
		lData.m_Initialized = true;
		lData.m_SaveVersion = SAVE_VERSION;
		// Taken in UTC; ToBinary keeps the Kind, so FromBinary gives back a UTC DateTime.
		lData.m_SaveTimeStamp = DateTime.UtcNow;

		ProgressionManager lProgressionManager = MonoSingleton<ProgressionManager>.Instance;
		ProgressionSaveData lProgression = new ProgressionSaveData();
		lProgression.m_EarnedXP = lProgressionManager.EarnedXP;
		lProgression.m_IsChargeAttackUnlocked = lProgressionManager.IsChargeAttackUnlocked;
		// Party, mission and unlock lists are copied into new lists, so the save data does not
		// share the manager's collections.
		lProgression.m_PlayerParty = new List<EKnightType>(lProgressionManager.GetParty());
		lProgression.m_HighestCompletedMissionOrder = lProgressionManager.HighestCompletedMissionOrder;
		lProgression.m_CompletedMissionIdList = new List<int>(lProgressionManager.CompletedMissionList);
		lProgression.m_CompletedRandomMissionIdList = new List<int>(lProgressionManager.CompletedRandomMissionList);
		lProgression.m_DailyBonusStep = lProgressionManager.m_DailyBonusStep;
		lProgression.m_DailyBonusChoosedChest = lProgressionManager.m_DailyBonusChoosedChest;
		lProgression.m_DailyBonusTimer = lProgressionManager.m_DailyBonusTimer;
		lProgression.m_DailyBonusTutorialDone = lProgressionManager.m_DailyBonusTutorialDone;
		lProgression.m_UnlockCharacter = new List<EKnightType>(lProgressionManager.GetUnlockedPlayerList());

		PowerProgressionManager lPowers = ProgressionManager.PowerProgressionManager;
		lProgression.m_PowerProgression.m_PowerProgressionList = new List<PowerProgressionData>();
		// Only unlocked powers are saved, and m_StartCount holds the star count; a power with no
		// progression object is saved with 0 stars.
		foreach (EPower lPower in lPowers.UnlockedPower)
		{
			PowerProgression lPowerProgression = lPowers.GetProgression(lPower);
			PowerProgressionData lPowerData = new PowerProgressionData();
			lPowerData.m_Power = lPower;
			lPowerData.m_StartCount = lPowerProgression != null ? lPowerProgression.StarCount : 0;
			lProgression.m_PowerProgression.m_PowerProgressionList.Add(lPowerData);
		}
		// Reading ScanEnergy brings the refill up to now, so now is the last energy check.
		lProgression.m_PowerProgression.m_ScanEnergy = lPowers.ScanEnergy;
		// Stored as the long from ToBinary; ReadSaveData reads it back as a raw Int64 without
		// converting it.
		lProgression.m_PowerProgression.m_LastEnergyCheck = UnbiasedTime.Instance.Now().ToBinary();

		lProgression.m_EquipmentProgression.m_EquipmentKnightData = new List<EquipmentProgressionKnightData>();
		// Walks every EKnightType value. None, and any knight whose equipment progression is
		// missing or not initialized, is left out, so the list can be shorter than the enum.
		foreach (EKnightType lKnight in Enum.GetValues(typeof(EKnightType)))
		{
			KnightEquipmentProgression lKnightProgression = lKnight == EKnightType.None ? null : lProgressionManager.EquipmentProgression.GetKnightProgression(lKnight);
			if (lKnightProgression == null || !lKnightProgression.IsInitialized)
			{
				continue;
			}
			EquipmentProgressionKnightData lKnightData = new EquipmentProgressionKnightData();
			lKnightData.m_KnightType = (int)lKnight;
			lKnightData.m_EquipmentData = new List<EquipmentData>();
			// One entry per slot, in ProgressionByEquipmentSlot order; the slot itself is not
			// written, so each entry's position in the list stands for its slot.
			foreach (KnightEquipmentProgressionData lSlot in lKnightProgression.ProgressionByEquipmentSlot)
			{
				EquipmentData lEquipment = new EquipmentData();
				lEquipment.m_Level = lSlot.Level;
				lEquipment.m_BlueprintCostPaidForNextTier = lSlot.BlueprintCostPaidForNextTier;
				lEquipment.m_IsUpgradeReadyToCollect = lSlot.IsUpgradeReadyToCollect;
				lEquipment.m_UpgradeTimer = lSlot.UpgradeTimer;
				lKnightData.m_EquipmentData.Add(lEquipment);
			}
			lProgression.m_EquipmentProgression.m_EquipmentKnightData.Add(lKnightData);
		}

		lProgression.m_GarageProgression.m_VehicleProgression = new List<VehicleProgressionSaveData>();
		// A null vehicle list is saved as an empty list.
		foreach (VehiculeProgression lVehicle in lProgressionManager.GarageProgression.m_VehicleProgressionByKnight ?? new List<VehiculeProgression>())
		{
			VehicleProgressionSaveData lVehicleData = new VehicleProgressionSaveData();
			lVehicleData.m_Knight = lVehicle.m_KnightType;
			// Parts keep m_Parts order, so index i of the saved array is part i of the vehicle.
			lVehicleData.m_VehiclePartProgression = new VehiclePartProgressionSaveData[lVehicle.m_Parts.Count];
			for (int i = 0; i < lVehicle.m_Parts.Count; i++)
			{
				lVehicleData.m_VehiclePartProgression[i].m_Level = lVehicle.m_Parts[i].CurrentLevel;
				lVehicleData.m_VehiclePartProgression[i].m_IsBuilded = lVehicle.m_Parts[i].IsBuilded;
				lVehicleData.m_VehiclePartProgression[i].m_IsPlacedOnVehicle = lVehicle.m_Parts[i].IsPlacedOnVehicule;
				lVehicleData.m_VehiclePartProgression[i].m_UpgradeTimer = lVehicle.m_Parts[i].UpgradeTimer;
			}
			lProgression.m_GarageProgression.m_VehicleProgression.Add(lVehicleData);
		}

		ZoneProgressionManager lZones = lProgressionManager.ZoneProgression;
		// The zone count follows the length of m_ActiveTouchPointZone, and zone i is looked up as
		// (EZone)i, so the array index is the zone value; for example, index 2 is read with
		// (EZone)2.
		int lZoneCount = lZones.m_ActiveTouchPointZone != null ? lZones.m_ActiveTouchPointZone.Length : 0;
		lProgression.m_ZoneProgression.m_AllZoneProgression = new SingleZoneProgressionSaveData[lZoneCount];
		for (int i = 0; i < lZoneCount; i++)
		{
			lProgression.m_ZoneProgression.m_AllZoneProgression[i].m_IsZoneUnlocked = lZones.IsZoneUnlocked((EZone)i);
			lProgression.m_ZoneProgression.m_AllZoneProgression[i].m_IsTouchPointReady = lZones.m_ActiveTouchPointZone[i];
		}
		lProgression.m_ZoneProgression.m_TouchPointVideoTimer = lZones.m_TouchPointVideoTimer;
		lProgression.m_ZoneProgression.m_FirstTimesSerialized = lZones.m_FirstTimeSerialized;

		// Missing power quest progression is saved as an empty array; only the statuses are
		// stored, in m_PowerQuestProgressions order.
		PowerQuestProgression[] lQuests = lProgressionManager.PowerQuestProgression != null ? lProgressionManager.PowerQuestProgression.m_PowerQuestProgressions : new PowerQuestProgression[0];
		lProgression.m_PowerQuestProgressionSaveData.m_PowerQuestStatusList = new PowerQuestStatus[lQuests.Length];
		for (int i = 0; i < lQuests.Length; i++)
		{
			lProgression.m_PowerQuestProgressionSaveData.m_PowerQuestStatusList[i] = lQuests[i].m_Status;
		}

		BossProgressionManager lBoss = lProgressionManager.BossProgressionManager;
		// A null list of beaten bosses is saved as an empty list.
		lProgression.m_BossProgression.m_BossBeaten = lBoss.m_BossesBeaten != null ? new List<EEnemy>(lBoss.m_BossesBeaten) : new List<EEnemy>();
		lProgression.m_BossProgression.m_LastWeeklyBossTime = lBoss.m_LastWeeklyBossTime;
		lProgression.m_BossProgression.m_CurrentWeeklyBossTime = lBoss.m_CurrentWeeklyBossTime;
		lProgression.m_BossProgression.m_CurrentWeeklyBoss = lBoss.m_CurrentWeeklyBoss;
		lProgression.m_BossProgression.m_IsCurrentWeeklyBossBeaten = lBoss.m_IsCurrentWeeklyBossBeaten;
		lData.m_ProgressionData = lProgression;

		lData.m_WorldMapFortrexPosition = MonoSingleton<NavigationManager>.Instance.m_FortrexPos;
		// ToInventoryData copies the power slots and the blueprint list, so later inventory
		// changes do not reach this snapshot.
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
	/// <summary>
	/// Gathers a fresh snapshot on each call, so the bytes reflect the managers at that moment; the
	/// caller supplies the writer and handles its stream.
	/// </summary>
	public void WriteBinary(BinaryWriter aWriter)
	{
		WriteSaveData(aWriter, CreateSaveGameData());
	}

	private void WriteSaveData(BinaryWriter aWriter, SaveGameData aData)
	{
		// The constant is written here, not aData.m_SaveVersion.
		aWriter.Write(SAVE_VERSION);
		aWriter.Write(aData.m_SaveTimeStamp.ToBinary());

		ProgressionSaveData lProgression = aData.m_ProgressionData;
		aWriter.Write(lProgression.m_EarnedXP);
		aWriter.Write(lProgression.m_IsChargeAttackUnlocked);
		// Enums are cast to int so that BinaryWriter writes 4 bytes, which the read side takes
		// back with ReadInt32.
		WriteList(aWriter, lProgression.m_PlayerParty, aKnight => aWriter.Write((int)aKnight));
		aWriter.Write(lProgression.m_HighestCompletedMissionOrder);
		// The method group binds to the Write(int) overload because the items are ints.
		WriteList(aWriter, lProgression.m_CompletedMissionIdList, aWriter.Write);
		WriteList(aWriter, lProgression.m_CompletedRandomMissionIdList, aWriter.Write);
		aWriter.Write((int)lProgression.m_DailyBonusStep);
		// Read back with ReadInt32, so this field has to stay an int.
		aWriter.Write(lProgression.m_DailyBonusChoosedChest);
		// Written as a presence flag followed by the timer's name, version and own data (see
		// WriteTimer).
		WriteTimer(aWriter, lProgression.m_DailyBonusTimer);
		aWriter.Write(lProgression.m_DailyBonusTutorialDone);
		WriteList(aWriter, lProgression.m_UnlockCharacter, aKnight => aWriter.Write((int)aKnight));

		WriteList(aWriter, lProgression.m_PowerProgression.m_PowerProgressionList, aPower =>
		{
			aWriter.Write((int)aPower.m_Power);
			// The star count of the power, written as an int.
			aWriter.Write(aPower.m_StartCount);
		});
		// Read back with ReadSingle, so the scan energy must remain a float.
		aWriter.Write(lProgression.m_PowerProgression.m_ScanEnergy);
		aWriter.Write(lProgression.m_PowerProgression.m_LastEnergyCheck);

		WriteList(aWriter, lProgression.m_EquipmentProgression.m_EquipmentKnightData, aKnightData =>
		{
			// Already an int in the save structure, so it is written without a cast.
			aWriter.Write(aKnightData.m_KnightType);
			WriteList(aWriter, aKnightData.m_EquipmentData, aEquipment =>
			{
				aWriter.Write(aEquipment.m_Level);
				aWriter.Write(aEquipment.m_BlueprintCostPaidForNextTier);
				aWriter.Write(aEquipment.m_IsUpgradeReadyToCollect);
				WriteTimer(aWriter, aEquipment.m_UpgradeTimer);
			});
		});

		WriteList(aWriter, lProgression.m_GarageProgression.m_VehicleProgression, aVehicle =>
		{
			aWriter.Write((int)aVehicle.m_Knight);
			// Arrays implement IList<T>, so the part array is passed to WriteList as it is.
			WriteList(aWriter, aVehicle.m_VehiclePartProgression, aPart =>
			{
				aWriter.Write(aPart.m_Level);
				aWriter.Write(aPart.m_IsBuilded);
				aWriter.Write(aPart.m_IsPlacedOnVehicle);
				WriteTimer(aWriter, aPart.m_UpgradeTimer);
			});
		});

		// Each zone is two bools, unlocked and touch point ready, in array order.
		WriteList(aWriter, lProgression.m_ZoneProgression.m_AllZoneProgression, aZone =>
		{
			aWriter.Write(aZone.m_IsZoneUnlocked);
			aWriter.Write(aZone.m_IsTouchPointReady);
		});
		WriteTimer(aWriter, lProgression.m_ZoneProgression.m_TouchPointVideoTimer);
		aWriter.Write(lProgression.m_ZoneProgression.m_FirstTimesSerialized);

		WriteList(aWriter, lProgression.m_PowerQuestProgressionSaveData.m_PowerQuestStatusList, aStatus => aWriter.Write((int)aStatus));

		BossProgressionSaveData lBoss = lProgression.m_BossProgression;
		WriteList(aWriter, lBoss.m_BossBeaten, aEnemy => aWriter.Write((int)aEnemy));
		// Both weekly boss times are read back with ReadDouble, so they must stay doubles.
		aWriter.Write(lBoss.m_LastWeeklyBossTime);
		aWriter.Write(lBoss.m_CurrentWeeklyBossTime);
		aWriter.Write((int)lBoss.m_CurrentWeeklyBoss);
		aWriter.Write(lBoss.m_IsCurrentWeeklyBossBeaten);

		// The position is written as three floats in x, y, z order.
		aWriter.Write(aData.m_WorldMapFortrexPosition.x);
		aWriter.Write(aData.m_WorldMapFortrexPosition.y);
		aWriter.Write(aData.m_WorldMapFortrexPosition.z);

		InventoryData lInventory = aData.m_InventoryData;
		// Read back with ReadUInt32, so the earned and spent memory bit counts must stay uint.
		aWriter.Write(lInventory.m_EarnedMemoryBits);
		aWriter.Write(lInventory.m_SpentMemoryBits);
		// With the three power slots, this writes a count of 3 followed by three ints.
		WriteList(aWriter, lInventory.m_EquippedPowerList, aPower => aWriter.Write((int)aPower));
		WriteList(aWriter, lInventory.m_BlueprintData, aBlueprintData =>
		{
			// Only the blueprint's identity and the stack count are stored, not the asset itself.
			WriteBlueprint(aWriter, aBlueprintData.m_Blueprint);
			aWriter.Write(aBlueprintData.m_StackCount);
		});

		aWriter.Write(aData.m_OptionsData.m_MusicVolume);
		aWriter.Write(aData.m_OptionsData.m_FXVolume);
		aWriter.Write(aData.m_OptionsData.m_VOVolume);
		// A null language code is written as an empty string, so it reads back as an empty string,
		// not null.
		aWriter.Write(aData.m_OptionsData.m_LanguageCode ?? string.Empty);

		aWriter.Write(aData.m_TutorialData.m_IsTutorialActive);
		aWriter.Write(aData.m_TutorialData.m_CurrentTutorialStepIndex);
		// Completed tutorial steps are written as ints in list order.
		WriteList(aWriter, aData.m_TutorialData.m_CompletedTutorialStep, aStep => aWriter.Write((int)aStep));

		// Read back with ReadInt64 and ReadDouble, so these two fields have to stay a long and a
		// double.
		aWriter.Write(aData.m_AnalyticsData.m_LastGameSessionNumber);
		aWriter.Write(aData.m_AnalyticsData.m_LastGameSessionTotalDuration);
	}

	static void WriteList<T>(BinaryWriter aWriter, IList<T> aList, Action<T> aWriteItem)
	{
		// A null list writes a count of 0 and no items, so it reads back as an empty list; a list
		// of 2 ints takes 4 bytes of count plus 8 bytes of items.
		aWriter.Write(aList != null ? aList.Count : 0);
		if (aList != null)
		{
			foreach (T lItem in aList)
			{
				aWriteItem(lItem);
			}
		}
	}

	static void WriteTimer(BinaryWriter aWriter, PersistentTimer aTimer)
	{
		// A presence flag comes first; ReadTimer turns a false flag into a new default
		// PersistentTimer, so a null timer is not restored as null.
		aWriter.Write(aTimer != null);
		if (aTimer != null)
		{
			aWriter.Write(aTimer.TimerName ?? string.Empty);
			// The version is stored before the timer's data so that ReadBinary can be told which
			// layout follows.
			aWriter.Write(aTimer.CurVersion);
			aTimer.WriteBinary(aWriter);
		}
	}

	static void WriteBlueprint(BinaryWriter aWriter, Blueprint aBlueprint)
	{
		VehicleBlueprint lVehicle = aBlueprint as VehicleBlueprint;
		EquipmentBlueprint lEquipment = aBlueprint as EquipmentBlueprint;
		// Stays -1 for a blueprint that is neither a vehicle nor an equipment one, the same value
		// InventoryManager's slot lookup uses.
		int lSlot = -1;
		if (lVehicle != null)
		{
			lSlot = (int)lVehicle.m_VehiclePartType;
		}
		else if (lEquipment != null)
		{
			lSlot = (int)lEquipment.m_SlotType;
		}
		// The order type, knight, slot, id, name must match ReadBlueprint.
		aWriter.Write((int)aBlueprint.m_BlueprintType);
		aWriter.Write((int)aBlueprint.m_Knight);
		aWriter.Write(lSlot);
		aWriter.Write(aBlueprint.m_ItemId ?? string.Empty);
		aWriter.Write(aBlueprint.m_ItemName ?? string.Empty);
	}
	#endregion

	#region Read
	public SaveGameData ReadSaveData(BinaryReader aReader)
	{
		SaveGameData lData = new SaveGameData();
		// The version is checked before anything else is read; a mismatch throws
		// InvalidDataException, which reaches the caller.
		lData.m_SaveVersion = aReader.ReadInt32();
		if (lData.m_SaveVersion != SAVE_VERSION)
		{
			throw new InvalidDataException("Unknown save version " + lData.m_SaveVersion);
		}
		lData.m_SaveTimeStamp = DateTime.FromBinary(aReader.ReadInt64());

		ProgressionSaveData lProgression = new ProgressionSaveData();
		lProgression.m_EarnedXP = aReader.ReadInt32();
		lProgression.m_IsChargeAttackUnlocked = aReader.ReadBoolean();
		// The lambdas cast raw ints back to enums without checking that the values are defined.
		lProgression.m_PlayerParty = ReadList(aReader, () => (EKnightType)aReader.ReadInt32());
		lProgression.m_HighestCompletedMissionOrder = aReader.ReadInt32();
		lProgression.m_CompletedMissionIdList = ReadList(aReader, aReader.ReadInt32);
		lProgression.m_CompletedRandomMissionIdList = ReadList(aReader, aReader.ReadInt32);
		lProgression.m_DailyBonusStep = (EDailyBonusStep)aReader.ReadInt32();
		lProgression.m_DailyBonusChoosedChest = aReader.ReadInt32();
		lProgression.m_DailyBonusTimer = ReadTimer(aReader);
		lProgression.m_DailyBonusTutorialDone = aReader.ReadBoolean();
		lProgression.m_UnlockCharacter = ReadList(aReader, () => (EKnightType)aReader.ReadInt32());

		lProgression.m_PowerProgression.m_PowerProgressionList = ReadList(aReader, () =>
		{
			PowerProgressionData lPower = new PowerProgressionData();
			lPower.m_Power = (EPower)aReader.ReadInt32();
			lPower.m_StartCount = aReader.ReadInt32();
			return lPower;
		});
		// Matches the float written for the scan energy.
		lProgression.m_PowerProgression.m_ScanEnergy = aReader.ReadSingle();
		// The last energy check comes back as the raw ToBinary long.
		lProgression.m_PowerProgression.m_LastEnergyCheck = aReader.ReadInt64();

		lProgression.m_EquipmentProgression.m_EquipmentKnightData = ReadList(aReader, () =>
		{
			EquipmentProgressionKnightData lKnightData = new EquipmentProgressionKnightData();
			lKnightData.m_KnightType = aReader.ReadInt32();
			lKnightData.m_EquipmentData = ReadList(aReader, () =>
			{
				EquipmentData lEquipment = new EquipmentData();
				lEquipment.m_Level = aReader.ReadInt32();
				lEquipment.m_BlueprintCostPaidForNextTier = aReader.ReadBoolean();
				lEquipment.m_IsUpgradeReadyToCollect = aReader.ReadBoolean();
				lEquipment.m_UpgradeTimer = ReadTimer(aReader);
				return lEquipment;
			});
			return lKnightData;
		});

		lProgression.m_GarageProgression.m_VehicleProgression = ReadList(aReader, () =>
		{
			VehicleProgressionSaveData lVehicle = new VehicleProgressionSaveData();
			lVehicle.m_Knight = (EKnightType)aReader.ReadInt32();
			lVehicle.m_VehiclePartProgression = ReadList(aReader, () =>
			{
				VehiclePartProgressionSaveData lPart = new VehiclePartProgressionSaveData();
				lPart.m_Level = aReader.ReadInt32();
				lPart.m_IsBuilded = aReader.ReadBoolean();
				lPart.m_IsPlacedOnVehicle = aReader.ReadBoolean();
				lPart.m_UpgradeTimer = ReadTimer(aReader);
				return lPart;
			}).ToArray();
			return lVehicle;
		});

		lProgression.m_ZoneProgression.m_AllZoneProgression = ReadList(aReader, () =>
		{
			SingleZoneProgressionSaveData lZone = new SingleZoneProgressionSaveData();
			lZone.m_IsZoneUnlocked = aReader.ReadBoolean();
			lZone.m_IsTouchPointReady = aReader.ReadBoolean();
			return lZone;
		}).ToArray();
		lProgression.m_ZoneProgression.m_TouchPointVideoTimer = ReadTimer(aReader);
		lProgression.m_ZoneProgression.m_FirstTimesSerialized = aReader.ReadBoolean();

		lProgression.m_PowerQuestProgressionSaveData.m_PowerQuestStatusList = ReadList(aReader, () => (PowerQuestStatus)aReader.ReadInt32()).ToArray();

		lProgression.m_BossProgression.m_BossBeaten = ReadList(aReader, () => (EEnemy)aReader.ReadInt32());
		lProgression.m_BossProgression.m_LastWeeklyBossTime = aReader.ReadDouble();
		lProgression.m_BossProgression.m_CurrentWeeklyBossTime = aReader.ReadDouble();
		lProgression.m_BossProgression.m_CurrentWeeklyBoss = (EEnemy)aReader.ReadInt32();
		lProgression.m_BossProgression.m_IsCurrentWeeklyBossBeaten = aReader.ReadBoolean();
		lData.m_ProgressionData = lProgression;

		float lFortrexX = aReader.ReadSingle();
		float lFortrexY = aReader.ReadSingle();
		float lFortrexZ = aReader.ReadSingle();
		lData.m_WorldMapFortrexPosition = new Vector3(lFortrexX, lFortrexY, lFortrexZ);

		// Memory bit counts are read as uint, matching the writer's field types.
		lData.m_InventoryData.m_EarnedMemoryBits = aReader.ReadUInt32();
		lData.m_InventoryData.m_SpentMemoryBits = aReader.ReadUInt32();
		lData.m_InventoryData.m_EquippedPowerList = ReadList(aReader, () => (EPower)aReader.ReadInt32()).ToArray();
		lData.m_InventoryData.m_BlueprintData = ReadList(aReader, () =>
		{
			BlueprintData lBlueprintData = new BlueprintData();
			// Identity fields come first, then the stack count, as WriteSaveData wrote them.
			lBlueprintData.m_Blueprint = ReadBlueprint(aReader);
			lBlueprintData.m_StackCount = aReader.ReadInt32();
			return lBlueprintData;
		});

		lData.m_OptionsData.m_MusicVolume = aReader.ReadSingle();
		lData.m_OptionsData.m_FXVolume = aReader.ReadSingle();
		lData.m_OptionsData.m_VOVolume = aReader.ReadSingle();
		// Reads the length-prefixed string that BinaryWriter.Write(string) produced.
		lData.m_OptionsData.m_LanguageCode = aReader.ReadString();

		lData.m_TutorialData.m_IsTutorialActive = aReader.ReadBoolean();
		lData.m_TutorialData.m_CurrentTutorialStepIndex = aReader.ReadInt32();
		lData.m_TutorialData.m_CompletedTutorialStep = ReadList(aReader, () => (ETutorialStep)aReader.ReadInt32());

		lData.m_AnalyticsData.m_LastGameSessionNumber = aReader.ReadInt64();
		lData.m_AnalyticsData.m_LastGameSessionTotalDuration = aReader.ReadDouble();
		// Set only after every section has been read; a version mismatch or a short stream throws
		// before this point, so no partly filled data is returned.
		lData.m_Initialized = true;
		return lData;
	}

	static List<T> ReadList<T>(BinaryReader aReader, Func<T> aReadItem)
	{
		// A negative count, possible only in corrupted data, makes the List constructor throw
		// ArgumentOutOfRangeException.
		int lCount = aReader.ReadInt32();
		List<T> lList = new List<T>(lCount);
		for (int i = 0; i < lCount; i++)
		{
			lList.Add(aReadItem());
		}
		return lList;
	}

	static PersistentTimer ReadTimer(BinaryReader aReader)
	{
		if (!aReader.ReadBoolean())
		{
			// A false flag gives a default timer in place of null, so callers always get an
			// object.
			return new PersistentTimer();
		}
		// The name goes to the constructor, and the version is read before ReadBinary, in the
		// order WriteTimer wrote them.
		PersistentTimer lTimer = new PersistentTimer(aReader.ReadString());
		int lVersion = aReader.ReadInt32();
		lTimer.ReadBinary(aReader, lVersion);
		return lTimer;
	}

	/// <summary>A blueprint stack is known by its type, knight and slot (see InventoryManager).</summary>
	static Blueprint ReadBlueprint(BinaryReader aReader)
	{
		EBlueprintType lType = (EBlueprintType)aReader.ReadInt32();
		EKnightType lKnight = (EKnightType)aReader.ReadInt32();
		int lSlot = aReader.ReadInt32();
		Blueprint lBlueprint;
		// Only the Vehicle type creates a VehicleBlueprint; every other type value, unknown ones
		// included, creates an EquipmentBlueprint and casts the slot to an equipment slot.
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
		// Knight, id and name are set on the new instance in the order they were written.
		lBlueprint.m_Knight = lKnight;
		lBlueprint.m_ItemId = aReader.ReadString();
		lBlueprint.m_ItemName = aReader.ReadString();
		return lBlueprint;
	}
	#endregion
}

/*
 * Static debug helpers: assertions that pause the editor and throw on failure, feeders that write
 * system, tutorial and knight equipment text, and color pickers for those lines. Methods marked
 * Conditional are removed at their call sites, arguments included, unless ENABLE_ASSERT or
 * ENABLE_DEBUG_UTIL is defined there. Feeders fetch a section from the display manager by enum and
 * append one line per value with AddLine.
 */
using System;
using UnityEngine;
using FrimaEngine;

public class DebugUtil
{
	//----- Debug Utility -----
	//*************************************************
	[System.Diagnostics.Conditional ("ENABLE_ASSERT")]
	public static void Assert (bool aConditionToValidate, string aErrorMessage)
	{
		// On failure, Debug.Break asks the editor to pause at the end of the frame, while the
		// throw stops the caller at once unless it catches the exception.
		if (!aConditionToValidate) {
			Debug.Break ();
			throw new Exception (aErrorMessage);
		}
	}
	//*************************************************

	//*************************************************
	[System.Diagnostics.Conditional ("ENABLE_ASSERT")]
	public static void AssertIsNotNull (object aObject, string aErrorMessage)
	{
		// Same pause-and-throw path as Assert, triggered by a null reference.
		if(aObject == null)
		{
			Debug.Break ();
			throw new Exception (aErrorMessage);
		}
	}
	//*************************************************

	//*************************************************
	[System.Diagnostics.Conditional ("ENABLE_ASSERT")]
	public static void AssertIsNull(object aObject, string aErrorMessage)
	{
		// Inverse of AssertIsNotNull: fails when the object is non-null.
		if(aObject != null)
		{
			Debug.Break ();
			throw new Exception (aErrorMessage);
		}
	}
	//*************************************************
	
	[System.Diagnostics.Conditional ("ENABLE_DEBUG_UTIL")]
	public static void LogDamage ()
	{
	}
	//*************************************************
	
	[System.Diagnostics.Conditional ("ENABLE_DEBUG_UTIL")]
	public static void FeedDebugDisplayWithCurrentKnightData ()
	{

	}

	//*************************************************
	[System.Diagnostics.Conditional ("ENABLE_DEBUG_UTIL")]
	public static void FeedDebugDisplayWithEachKnightEquipmentInfo ()
	{

		// Casts 0 to 4 to EKnightType, so it covers the knight types whose underlying values fall
		// in that range, and asks the progression manager whether each one is unlocked.
		for (int i = 0; i < 5; i++) {
			EKnightType lKnightType = (EKnightType)i;
			if (MonoSingleton<ProgressionManager>.Instance.IsKnightTypeUnlocked (lKnightType)) {
			}
		}
	}
	//*************************************************
	
	//*************************************************
	public static void RefreshDebugDisplaySection ()
	{
	}
	//*************************************************


	//*************************************************
	[System.Diagnostics.Conditional ("ENABLE_DEBUG_UTIL")]
	public static void FeedDebugDisplayWithKnightEquipmentInfo (EKnightType aKnightType)
	{
		// Explicit cast: throws InvalidCastException if the equipment manager is a non-null object
		// of some other type.
		KnightEquipmentProgressionManager lKnightEquipmentProgressionManager = (KnightEquipmentProgressionManager)ProgressionManager.EquipmentProgressionManager;

		EDebugDisplayColor lDebugColor = DebugUtil.GetDebugColorForKnigh (aKnightType);
		float lDaysBeforeDecayment = -1.0f;

		// Casts 0 to 3 to slot types and fetches each slot's progression for this knight.
		for(int i = 0; i < 4; i++)
		{
			EBlueprintEquipmentSlotType lEquipmentSlot = (EBlueprintEquipmentSlotType)i;

			KnightEquipmentProgressionData lEquipmentProgressionData = lKnightEquipmentProgressionManager.GetEquipmentSlotProgressionForKnight (lEquipmentSlot, aKnightType);
		}
		
		//DEBUG Additional information
		string lOverallStatsString = "AttackPowerBonus: " + lKnightEquipmentProgressionManager.GetEquipmentAttackPowerBonus (aKnightType);
		// Bonuses are appended as tab-separated label and value pairs, for example
		// "AttackPowerBonus: 12\tCritChanceBonus: 0.05".
		lOverallStatsString += "\tCritChanceBonus: " + lKnightEquipmentProgressionManager.GetEquipmentCritChanceBonus (aKnightType);
		lOverallStatsString += "\tDefenseBonus: " + lKnightEquipmentProgressionManager.GetEquipmentDefenseBonus (aKnightType);
		lOverallStatsString += "\tHitPointBonus: " + lKnightEquipmentProgressionManager.GetEquipmentHitPointBonus (aKnightType);
	}
	//*************************************************
	

	//*************************************************
	[System.Diagnostics.Conditional ("ENABLE_DEBUG_UTIL")]
	public static void FeedDebugDisplayWithEquipmentInfo (EKnightType aKnightType, KnightEquipmentProgressionData aEquipmentProgressionData, EBlueprintEquipmentSlotType aEquipmentSlotType, EDebugDisplayColor aColor)
	{
		string lString = aKnightType.ToString();
		float lingDaysBeforeDecayment = -1.0f;

		// Builds one tab-separated line holding the knight name, the slot name, the level, then
		// both stat modifiers with their bonuses; a level of 3 appears as "Level:3".
		lString += "\t" + aEquipmentSlotType.ToString () + ": ";
		lString += "Level:" + aEquipmentProgressionData.Level;
		lString += "\t" + aEquipmentProgressionData.FirstStatModifierType.ToString () + ": " + aEquipmentProgressionData.FirstStatBonus;
		lString += "\t" + aEquipmentProgressionData.SecondStatModifierType.ToString () + ": " + aEquipmentProgressionData.SecondStatBonus;
	}
	//*************************************************

	[System.Diagnostics.Conditional ("ENABLE_DEBUG_UTIL")]
	public static void FeedSystemDebugDisplay ()
	{
		// The section is fetched through the manager's enum indexer, and every line here passes -1
		// and the default color.
		DebugDisplaySection lSection = DebugDisplayManager.Instance[EDebugDisplaySection.System];
		lSection.AddLine("Device In Use: " + SystemInfo.deviceModel, -1, EDebugDisplayColor.Default);
		lSection.AddLine("Bundle identifier: " + Application.bundleIdentifier, -1, EDebugDisplayColor.Default);
		lSection.AddLine("Persistent data path: " + Application.persistentDataPath, -1, EDebugDisplayColor.Default);
		lSection.AddLine("Streaming assets path: " + Application.streamingAssetsPath, -1, EDebugDisplayColor.Default);
		lSection.AddLine("Data path: " + Application.dataPath, -1, EDebugDisplayColor.Default);
		lSection.AddLine("Platform: " + Application.platform.ToString(), -1, EDebugDisplayColor.Default);
		lSection.AddLine("Unity Version: " + Application.unityVersion, -1, EDebugDisplayColor.Default);
		// The three server addresses are read from properties of a singleton manager.
		lSection.AddLine("Asset server: " + MonoSingleton<Where2GoManager>.Instance.AssetServerURL, -1, EDebugDisplayColor.Default);
		lSection.AddLine("Game server: " + MonoSingleton<Where2GoManager>.Instance.GameServerURL, -1, EDebugDisplayColor.Default);
		lSection.AddLine("LegoId server: " + MonoSingleton<Where2GoManager>.Instance.LegoIdServerURL, -1, EDebugDisplayColor.Default);
	}


	[System.Diagnostics.Conditional ("ENABLE_DEBUG_UTIL")]
	public static void FeedDebugDisplayWithLegoID()
	{
		DebugDisplaySection lSection = DebugDisplayManager.Instance [EDebugDisplaySection.LegoID];
	}

	/// <summary>
	/// Has no Conditional attribute, so calls to it stay in every build; it reports the tutorial
	/// manager's current sub-step and current single tutorial step.
	/// </summary>
	public static void FeedTutorialDebugDisplay()
	{
		TutorialManager lTutorialManager = MonoSingleton<TutorialManager>.Instance;

		DebugDisplaySection lSection = DebugDisplayManager.Instance[EDebugDisplaySection.Tutorial];
		lSection.AddLine("Current tutorial step: " + lTutorialManager.GetCurrentSubStep().ToString(), -1, EDebugDisplayColor.Default);

		lSection.AddLine("Current single tutorial step: " + lTutorialManager.CurrentSingleTutorialStep.ToString(), -1, EDebugDisplayColor.Default);
	}

	/// <summary>
	/// Has the shape of an asynchronous time callback; it writes the received time to the same
	/// section as FeedDebugDisplayWithLegoID, whatever aSyncResult reports.
	/// </summary>
	private static void OnGetTime (EAsyncResult aSyncResult, DateTime aTime)
	{
		DebugDisplaySection lSection = DebugDisplayManager.Instance [EDebugDisplaySection.LegoID];
		lSection.AddLine ("CloudService Time: " + aTime, -1, EDebugDisplayColor.Default);
	}

	//---- Color Management Zone ----
	//*****************************************
	public static EDebugDisplayColor GetDebugColorForKnigh (EKnightType aKinghtType)
	{
		// Knight types not listed in the switch below keep the default color.
		EDebugDisplayColor lResult = EDebugDisplayColor.Default;

		switch (aKinghtType) {
		case EKnightType.Clay:
			lResult = EDebugDisplayColor.blue;
			break;
		case EKnightType.Aaron:
			lResult = EDebugDisplayColor.green;
			break;
		case EKnightType.Macy:
			lResult = EDebugDisplayColor.red;
			break;
		case EKnightType.Lance:
			lResult = EDebugDisplayColor.white;
			break;
		case EKnightType.Axl:
			lResult = EDebugDisplayColor.yellow;
			break;
		}

		return lResult;
	}
	//*****************************************

	//*****************************************
	public static EDebugDisplayColor GetConditionalDebugColor (bool aCondition)
	{
		// Maps a boolean to lime when true and red when false, for pass or fail style lines.
		if (aCondition) {
			return EDebugDisplayColor.lime;
		} else {
			return EDebugDisplayColor.red;
		}
	}
	//*****************************************
}

/*
 * Names every tutorial step with an explicit integer, grouped into bands: power scan, first
 * mission, power selector and mission 2 steps from 0 to 38; later missions starting at 50, 90,
 * 110, 130 and 170; equipment steps at 69 to 76 and 149 to 160; further prompts from 190 to 206;
 * and selector, blueprint and collection steps from 2000 to 2063. Completed steps are stored as
 * these values in TutorialData.m_CompletedTutorialStep, so changing a number changes what a saved
 * entry means.
 */
using UnityEngine;

public enum ETutorialStep
{
    #region PowerScanner Tutorial
    /// <summary>
    /// None, at 0, is the default for an unset ETutorialStep field or list slot.
    /// </summary>
    None = 0,
    PowerScan1 = 1,
    #endregion

    #region First Mission
    /// <summary>
    /// No member takes 2 to 7, so an integer in that range casts to an unnamed step.
    /// </summary>
    ToMission1_BackToWorldMap = 8,
    ToMission1 = 9,
    TutorialMission1 = 10,
    Mission1Wave2 = 11,
    Mission1JestroWave = 12,
    Mission1ChestOpen = 13,
    #endregion

    #region Power Selector 
    InsideFortrex = 14,
    ClickMenuButton = 15,
    ClickCollectionButton = 16,
    PowerCollectionUnlockPower = 17,
    PowerCollectionBackButton = 18,
    ClickToEquipPower = 19,
    WorldMap = 20,
    FortrexMovementExplaination = 21,
    ToMission2 = 22,
    #endregion


    #region Mission 2 - Eva
    MoveToEvaMission = 23,
    MissionBriefStartButton = 24,
    /// <summary>
    /// TutorialMission2 jumps to 30, leaving 25 to 29 without a name.
    /// </summary>
    TutorialMission2 = 30,
    ClayDialog = 31,
    ChargeAttackTutorial = 32,
    BackToWorldMapWithAva = 33,
    BackToWorldMap = 34,
    ScanButtonClick = 35,
    VideoPowerScan2 = 36,
    GoToPowerCollection = 37,
    PromptToScanNewPower = 38,
    #endregion

    #region Mission 3 - Bonzorrax's Fist 
    ToMission3 = 50,
    MoveToMission3 = 51,
    ToMission3_PowerSelectorContinueButton = 52,
    TutorialMission3 = 53,
    Mission3_WaitForMissionCompletion = 54,
    Mission3BriefStartButton = 55,
    #endregion

    /// <summary>
    /// This equipment improvement band, 69 to 76, sits between the mission 3 and mission 4 values
    /// and lies outside any region.
    /// </summary>
    EquipmentImprovementGiveMemoryBit = 69,
    EquipmentImprovement = 70,
    FortrexButtonClick = 71,
    KnightEquipmentButtonClick = 72,
    EquipmentImprovementWeaponSelection = 73,
    EquipmentWeaponImprovement = 74,
    EquipmentUpgradeBackButton = 75,
    EquipmentHelmetImprovement = 76,

    #region Mission 4 - Saberus Dropp-out
    ToMission4 = 90,
    MoveToMission4 = 91,
    ToMission4_PowerSelectorContinueButton = 92,
    TutorialMission4 = 93,
    Mission4_BeginingDialog = 94,
    Mission4_WaitForMissionCompletion = 95,
    Mission4BriefStartButton = 96,
    #endregion

    #region Mission 5 - Beastmaster
    ToMission5 = 110,
    MoveToMission5 = 111,
    ToMission5_PowerSelectorContinueButton = 112,
    TutorialMission5 = 113,
    Mission5_BeginingDialog = 114,
    SwitchKnightTutorial = 115,
    Mission5_WaitForMissionCompletion = 116,
    Mission5BriefStartButton = 117,
    #endregion

    #region Mission 6 - Doomtop
    ToMission6 = 130,
    MoveToMission6 = 131,
    ToMission6_PowerSelectorContinueButton = 132,
    TutorialMission6 = 133,
    Mission6_BeginingDialog = 134,
    Mission6_WaitForMissionCompletion = 135,
    Mission6BriefStartButton = 136,
    #endregion

    /// <summary>
    /// A second equipment band runs from 149 to 160, between the mission 6 and mission 7 values.
    /// </summary>
    EquipmentUpgradeGiveMemoryBit = 149,    
    EquipmentUpgrade = 150,
    EquipmentUpgrade_FortrexButtonClick = 151,
    EquipmentUpgrade_KnightEquipmentButtonClick = 152,
    EquipmentUpgradeHelmetSelection = 153,
    EquipmentHelmetUpgrade = 154,
    EquipmentUpgrade_BackButtonClick = 155,
    GiveMissingMemoryBit = 156,
    EquipmentHelmetPickupUpgrade = 157,
    EquipmentUpgradeWaitScreen = 158,
    EquipmentSwitchKnightToMacy = 159,
    EquipmentWeaponUpgrade = 160,

    #region Mission 7 - Korag
    ToMission7 = 170,
    MoveToMission7 = 171,
    ToMission7_PowerSelectorContinueButton = 172,
    TutorialMission7 = 173,
    /// <summary>
    /// BeginingDialog carries no mission prefix, but its value, 174, falls inside the mission 7
    /// band.
    /// </summary>
    BeginingDialog       = 174,
    Mission7_BossDialog  = 175,
    Mission7BriefStartButton = 176,
    TutorialComplete = 177,
    #endregion

#region X. PowerScan3
    PowerScan3 = 190,
    VideoPowerScan3 = 191,
    GoToScanScreen = 192,
    ShieldScanHelp = 193,
#endregion

    SetThirdPowerUnlockedTutorial = 194,

    PowerQuestBtn = 195,
    PowerQuestOpenChestBtn = 196,
    PowerQuestOpenChestBtnConfirm = 197,
    PowerCollectionBtn = 198,

    SharePower = 199,
    SharePowerWorldMapPowerCollectionBtn = 200,
    SharePowerFriendBtn = 201,
    SharePowerAvaDialog = 202,
    ScanOrBackStep = 203,
    ScanFromWorldMap = 204,
    WaiterTutorialStep = 205,
    MacyUpgradeBackButton = 206,

    #region Power Selector Main
    PowerSelectorMain = 2000,
    PowerSelectorClickFirstPower = 2001,
    PowerSelectorClickSecondSlot = 2002,
    PowerSelectorClickSecondPower = 2003,
    PowerSelectorClickThirdSlot = 2004,
    PowerSelectorClickThirdPower = 2005,
    PowerSelectorClickContinueButton = 2006,
    #endregion

    #region Vehicle Blueprint Main
    VehicleBlueprintMain = 2060,
    VehicleBluepringClickFortrexButtonClick = 2061,
    VehicleBluepringClickGarageButtonClick = 2062,
    #endregion

    #region Power Collection
    PowerCollectionDialog = 2063,
    #endregion

    #region Complete Tutorial
    /// <summary>
    /// CompleteTutorial at 4999 and All at 5000 are the two largest values.
    /// </summary>
    CompleteTutorial = 4999,
    #endregion

    #region Reset tutorial
    All = 5000,
    #endregion
}

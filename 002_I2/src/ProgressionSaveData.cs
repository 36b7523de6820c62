/*
 * Gathers all player progression into one serializable struct: XP, charge attack unlock, party and
 * unlocked knights, mission completion, daily bonus state, and the nested power, equipment,
 * garage, zone, power quest and boss records. Copying it copies its value fields, while its lists
 * remain shared references.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public struct ProgressionSaveData
{
    public int m_EarnedXP;
    public bool m_IsChargeAttackUnlocked;
    public List<EKnightType> m_PlayerParty;

    public int m_HighestCompletedMissionOrder;
    public List<int> m_CompletedMissionIdList;
    public List<int> m_CompletedRandomMissionIdList;

    public EDailyBonusStep m_DailyBonusStep;
    public int m_DailyBonusChoosedChest;
    public PersistentTimer m_DailyBonusTimer;
    public bool m_DailyBonusTutorialDone;

    public List<EKnightType> m_UnlockCharacter;

    public PowerProgressionSaveData m_PowerProgression;
    public EquipmentProgressionSaveData m_EquipmentProgression;
    public GarageProgressionSaveData m_GarageProgression;
    public ZoneProgressionSaveData m_ZoneProgression;
    public PowerQuestProgressionSaveData m_PowerQuestProgressionSaveData;

    public BossProgressionSaveData m_BossProgression;
}

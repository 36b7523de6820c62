/*
 * Asset holding a blueprint drop chance between 0 and 1 for each mission difficulty, and mapping a
 * battle type to the matching chance.
 */
using UnityEngine;

public class BlueprintLootData : ScriptableObject
{
    // Chance To Win Blueprint By Mission Type In Percentage ( Between 0 And 1 )
    [Header("Drop Chance By Mission difficulty")]
    [Range(0.0f, 1.0f)]
    public float m_EasyMissionBlueprintWinChance;
    [Range(0.0f, 1.0f)]
    public float m_RegularMissionBlueprintWinChance;
    [Range(0.0f, 1.0f)]
    public float m_HardMissionBlueprintWinChance;
    [Range(0.0f, 1.0f)]
    public float m_BossMissionBlueprintWinChance;
    [Range(0.0f, 1.0f)]
    public float m_DailyMissionBlueprintWinChance;

    public float GetWinChanceByDifficulty(EBattleType aBattleType)
    {
        switch (aBattleType)
        {
            // An unset battle type is logged as an error but still yields the easy chance, so
            // callers always receive a usable value.
            case EBattleType.NONE:
                Debug.LogError("Battle Type Is Not Set!");
                return m_EasyMissionBlueprintWinChance;
            case EBattleType.EASY:
                return m_EasyMissionBlueprintWinChance;
            case EBattleType.REGULAR:
                return m_RegularMissionBlueprintWinChance;
            case EBattleType.HARD:
                return m_HardMissionBlueprintWinChance;
            case EBattleType.BOSS:
                return m_BossMissionBlueprintWinChance;
            case EBattleType.DAILY:
                return m_DailyMissionBlueprintWinChance;
            // Any enum value not listed above takes the same easy fallback after logging.
            default:
                Debug.LogError("Default Case in BlueprintLootData::GetWinChanceByDifficulty() This Should Never Happen!");
                return m_EasyMissionBlueprintWinChance;
        }
    }
}

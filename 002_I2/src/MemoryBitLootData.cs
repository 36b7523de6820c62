/*
 * Tunes memory bit rewards: values per color, touch point and combat chest multiplier ranges, end
 * of mission chest reward tables and mini-boss drop settings, with one field per mission
 * difficulty. Two methods map a battle type to its setting. One rolls a random multiplier from
 * that difficulty's range, and the other returns that difficulty's chest reward array. Both log an
 * error and fall back to easy for NONE or an unlisted type.
 */
using UnityEngine;

public class MemoryBitLootData : ScriptableObject
{
    // Memory Bits Value By Color
    [Header("Memory Bits Value By Color :")] 
    public MemoryBitData[] m_Memorybits;

    // TouchpointVideoRewardMultiplier * KnightLevelMultiplier = Touch Point reward
    [Header("Touch Point Reward : TouchpointVideoRewardMultiplier x Knight Level :")]
    public RangeInt m_TouchpointVideoRewardMultiplier;
    [Header("Combat Chest : CombatChestCurrencyMultiplier x Knight Level :")]
    public RangeInt m_EasyCombatChestCurrencyMultiplier;
    public RangeInt m_RegularCombatChestCurrencyMultiplier;
    public RangeInt m_HardCombatChestCurrencyMultiplier;
    public RangeInt m_BossCombatChestCurrencyMultiplier;
    public RangeInt m_DailyCombatChestCurrencyMultiplier;
    [Header("End Of Mission Chest Reward : ")]
    public EndMissionReward[] m_EasyMission;
    public EndMissionReward[] m_RegularMission;
    public EndMissionReward[] m_HardMission;
    public EndMissionReward[] m_BossMission;
    public EndMissionReward[] m_DailyMission;

    // NexoBladeCurrencyMultiplier * KnightLevelMultiplier = Nexo blade scan reward
    [Header("NEXO Blade Scan : NexoBladeCurrencyMultiplier x Knight Level :")]
    public int m_NexoBladeCurrencyMultiplier = 100;

    // Min and Max reward by level Based on Player Level
    [Header("Mini-Boss Memory Bit Drops : Knight level x Min or Max :")]
    public int m_MiniBossMemoryBitDropMin = 4;
    public int m_MiniBossMemoryBitDropMax = 6;
    /// <summary>
    /// Drop probability between 0 and 1; the Range attribute enforces this only in the inspector.
    /// </summary>
    [Range(0.0f, 1.0f)]
    public float m_MiniBossMemoryBitDropRate = 0.25f;

    /// <summary>
    /// Unity's integer Random.Range excludes its upper bound, so adding 1 makes Max reachable: Min
    /// 2 and Max 5 yield 2, 3, 4 or 5, and equal Min and Max always yield that value.
    /// </summary>
    public int CombatChestCurrencyMultiplier(EBattleType aBattleType)
    {
        int lReward;
        switch (aBattleType)
        {
            case EBattleType.NONE:
                Debug.LogError("Battle type is Not set!");
                // Same draw as EASY, so a missing battle type still gives a reward.
                lReward = Random.Range(m_EasyCombatChestCurrencyMultiplier.Min, m_EasyCombatChestCurrencyMultiplier.Max + 1);
                break;
            case EBattleType.EASY:
                lReward =  Random.Range(m_EasyCombatChestCurrencyMultiplier.Min, m_EasyCombatChestCurrencyMultiplier.Max + 1);
                break;
            case EBattleType.REGULAR:
                lReward =  Random.Range(m_RegularCombatChestCurrencyMultiplier.Min, m_RegularCombatChestCurrencyMultiplier.Max + 1);
                break;
            case EBattleType.HARD:
                lReward =  Random.Range(m_HardCombatChestCurrencyMultiplier.Min, m_HardCombatChestCurrencyMultiplier.Max + 1);
                break;
            case EBattleType.BOSS:
                lReward =  Random.Range(m_BossCombatChestCurrencyMultiplier.Min, m_BossCombatChestCurrencyMultiplier.Max + 1);
                break;
            case EBattleType.DAILY:
                lReward =  Random.Range(m_DailyCombatChestCurrencyMultiplier.Min, m_DailyCombatChestCurrencyMultiplier.Max + 1);
                break;
            default:
                Debug.LogError("Default Case In MemoryBitLootData::CombatChestCurrencyMultiplier() This Should Never Happen!");
                lReward = Random.Range(m_EasyCombatChestCurrencyMultiplier.Min, m_EasyCombatChestCurrencyMultiplier.Max + 1);
                break;
        }

        return lReward;
    }

    /// <summary>
    /// Returns the serialized array itself rather than a copy, so any change a caller makes to its
    /// elements alters this asset's data in memory.
    /// </summary>
    public EndMissionReward[] EndRewardChestData(EBattleType aBattleType)
    {
        switch(aBattleType)
        {
            case EBattleType.NONE:
                Debug.LogError("Battle type is Not set!");
                return m_EasyMission;
            case EBattleType.EASY:
                return m_EasyMission;
            case EBattleType.REGULAR:
                return m_RegularMission;
            case EBattleType.HARD:
                return m_HardMission;
            case EBattleType.BOSS:
                return m_BossMission;
            case EBattleType.DAILY:
                return m_DailyMission;
            default:
                Debug.LogError("Default Case In MemoryBitLootData::EndRewardChestData() This Should Never Happen!");
                return m_EasyMission;
        }
    }
}

/// <summary>
/// One possible end-of-mission chest outcome: a label, a chance between 0 and 1 and a memory bit
/// range.
/// </summary>
[System.Serializable]
public class EndMissionReward
{
    public string name;
    [Range(0.0f, 1.0f)]
    public float ChanceRate;
    public RangeInt MemoryBitReward;
}

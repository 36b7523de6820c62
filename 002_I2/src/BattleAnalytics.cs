/*
 * Collects statistics for one battle at a time and turns them into analytics events sent through
 * the shared AnalyticsManager. StartBattle resets the counters, records the mission, both knights
 * and the equipped powers, and starts a real-time clock. During play, gameplay code calls the
 * On... hooks and the pause pair to bump counters. EndBattle stops the clock and sends up to four
 * summary events. The #define applies only to this source file, so calls from other files to the
 * Conditional methods stay compiled only where ENABLE_ANALYTICS is also defined for them.
 */
#define ENABLE_ANALYTICS

using UnityEngine;
public class BattleAnalytics
{
    /// <summary>
    /// Set by StartBattle and never touched by Reset. It must be non-null before any event is
    /// built, because CreateParameterArrayWithMissionId calls ToString on it.
    /// </summary>
    public string m_MissionId;
    /// <summary>
    /// Kills per enemy type. An entry appears on the first kill of that type, so only types
    /// actually killed are reported.
    /// </summary>
    public System.Collections.Generic.Dictionary<EEnemy, int> m_EnemyKilledCountByEnemy = new System.Collections.Generic.Dictionary<EEnemy, int>();
    public EKnightType m_FirstKnight;
    /// <summary>
    /// Counts the starting activation too: StartBattle raises it to 1, and each later switch back
    /// to the first knight adds one.
    /// </summary>
    public int m_FirstKnightTimeUsed;
    public EKnightType m_SecondKnight;
    public int m_SecondKnightTimeUsed;
    /// <summary>
    /// Keys are the non-NONE powers equipped at battle start, each starting at 0. OnPowerUsed only
    /// counts keys already present.
    /// </summary>
    public System.Collections.Generic.Dictionary<EPower, int> m_PowerUsedByPower = new System.Collections.Generic.Dictionary<EPower, int>();
    public int m_ChargeAttackUsed;
    public int m_HealthGained;
    public int m_HealtLost;
    public int m_FinalHealth;
    /// <summary>
    /// Length in seconds of the most recent pause only; m_TotalPauseDuration holds the sum over the
    /// whole battle.
    /// </summary>
    public float m_PauseDuration;

    private float m_TotalPauseDuration;
    private float m_BattleDuration;
    private EBattleResult m_BattleResult;
    private AnalyticsManager m_Manager;
    /// <summary>
    /// Both timestamps are Time.realtimeSinceStartup readings, which keep advancing while the game
    /// is paused, so pauses are included in the battle duration.
    /// </summary>
    private float m_BattleStartTime;
    private float m_PauseStartTime;

    public BattleAnalytics(AnalyticsManager aManager)
    {
        m_Manager = aManager;
    }

    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void Reset()
    {
        m_EnemyKilledCountByEnemy.Clear();
        m_PowerUsedByPower.Clear();
        m_FirstKnight = EKnightType.None;
        m_FirstKnightTimeUsed = 0;
        m_SecondKnight = EKnightType.None;
        m_SecondKnightTimeUsed = 0;
        m_ChargeAttackUsed = 0;
        m_HealthGained = 0;
        m_HealtLost = 0;
        m_FinalHealth = 0;
        m_PauseDuration = 0;
        m_TotalPauseDuration = 0;
    }

    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void StartBattle(string aMissionId, EKnightType aFirstKnight, EKnightType aSecondKnight)
    {
        // Reset runs first so counts from a previous battle do not carry into this one.
        Reset();
        m_MissionId = aMissionId;
        m_BattleStartTime = Time.realtimeSinceStartup;

        m_FirstKnight = aFirstKnight;
        // Counts the starting knight as its first use; the second knight stays at 0 until it is
        // switched in.
        m_FirstKnightTimeUsed++;
        m_SecondKnight = aSecondKnight;

        // Expects at least three entries; slots holding EPower.NONE are skipped by
        // AddSelectedPower.
        var powers = InventoryManager.Instance.GetEquippedPowers();
        InitSelectedPowers(powers[0], powers[1], powers[2]);
    }

    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void EndBattle(EBattleResult aResult, int aKnightHealth)
    {
        // Wall-clock seconds since StartBattle, pauses included. For example, a start at 100.0 and
        // an end at 190.5 give 90.5, while time in pause is reported separately.
        m_BattleDuration = Time.realtimeSinceStartup - m_BattleStartTime;
        m_FinalHealth = aKnightHealth;
        m_BattleResult = aResult;
        LogEndBattleEvents();
    }

    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void PauseBattle()
    {
        m_PauseDuration = 0;
        m_PauseStartTime = Time.realtimeSinceStartup;
        // Opens a timed Pause event on the manager that UnpauseBattle closes, so the two calls
        // must come in pairs and in that order.
        m_Manager.BeginLogEventWithParameters(AnalyticsEvent.Pause, new string[0]);
    }

    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void UnpauseBattle()
    {
        // Used only for the battle's pause total. The Duration sent below is the manager's own
        // timing of the Pause event, not this value. A pause from 50.0 to 62.0 adds 12.0 to the
        // total.
        m_PauseDuration = Time.realtimeSinceStartup - m_PauseStartTime;
        m_TotalPauseDuration += m_PauseDuration;
        string[] parameters;
        m_Manager.CreateParameterArray(2, out parameters, true);
        m_Manager.SetupParameter("Duration", m_Manager.GetEventDuration(AnalyticsEvent.Pause).ToString(), 2, ref parameters);
        m_Manager.EndLogEventWithParameters(AnalyticsEvent.Pause, parameters);
    }

    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void OnEnemyKilled(EEnemy aEnemy)
    {
        // The first kill of a type adds the key at 0, so the increment below makes it 1.
        if (!m_EnemyKilledCountByEnemy.ContainsKey(aEnemy))
            m_EnemyKilledCountByEnemy.Add(aEnemy, 0);

        m_EnemyKilledCountByEnemy[aEnemy]++;
    }

    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void OnKnightSwitched(EKnightType aNewKnightActive)
    {
        // If both knights are the same type, this first branch always wins and only the first
        // counter grows. A knight matching neither is logged as an error and not counted.
        if (m_FirstKnight == aNewKnightActive)
            m_FirstKnightTimeUsed++;
        else if (m_SecondKnight == aNewKnightActive)
            m_SecondKnightTimeUsed++;
        else Debug.LogError("BattleAnalytics::OnKnightSwitched wrong knight:" + aNewKnightActive);
    }

    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void OnChargeAttackDone()
    {
        m_ChargeAttackUsed++;
    }

    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void OnKnightReceivedDammage(int aDammage)
    {
        m_HealtLost += aDammage;
    }

    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void OnKnightHealed(int aHealingReceived)
    {
        m_HealthGained += aHealingReceived;
    }

    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void LogPlayerKilled(EKnightType aKnight, HitData aHitData)
    {
        string[] parameters;
        // Only a hitter that is an EnemyController yields a monster type; any other hitter, or
        // none, is reported as EEnemy.NONE.
        EnemyController enemy = aHitData.Hitter == null ? null : aHitData.Hitter as EnemyController;
        EEnemy monster = enemy != null ? enemy.EnemyType : EEnemy.NONE;
        CreateParameterArrayWithMissionId(4, out parameters);
        m_Manager.SetupParameter("Monster ID", monster.ToString(), 3, ref parameters);
        m_Manager.SetupParameter("Knight ID", aKnight.ToString(), 4, ref parameters);
        m_Manager.LogEventWithParameters(AnalyticsEvent.PlayerKilled, parameters);
    }

    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    private void InitSelectedPowers(EPower aFirst, EPower aSecond, EPower aThird)
    {
        m_PowerUsedByPower.Clear();
        AddSelectedPower(aFirst);
        AddSelectedPower(aSecond);
        AddSelectedPower(aThird);
    }

    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    private void AddSelectedPower(EPower aPower)
    {
        // NONE marks an empty slot and is not tracked. The non-NONE powers must be distinct,
        // because Dictionary.Add throws ArgumentException on a repeated key.
        if (aPower != EPower.NONE)
            m_PowerUsedByPower.Add(aPower, 0);
    }

    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void OnPowerUsed(EPower aPower)
    {
        // Powers not equipped at battle start are not added on the fly; they are logged as an
        // error and dropped.
        if (m_PowerUsedByPower.ContainsKey(aPower))
            m_PowerUsedByPower[aPower]++;
        else Debug.LogError("BattleAnalytics::OnPowerUsed wrong power:" + aPower);
    }

    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    private void LogEndBattleEvents()
    {
        // Sends the summary, kills, power-usage and knight-usage events in that order; the kills
        // event is skipped when nothing was killed.
        LogBattleEndedEvent();
        LogTotalMonstersKilledEvent();
        LogPowerUsedInBattleEvent();
        LogKnightUsedInBattleEvent();
    }
    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    private void LogBattleEndedEvent()
    {
        string[] parameters;
        // Nine slots: the mission id in 2 and seven stats in 3 to 9. The count must match the
        // highest index used.
        CreateParameterArrayWithMissionId(9, out parameters);
        m_Manager.SetupParameter("Battle Duration", m_BattleDuration.ToString(), 3, ref parameters);
        m_Manager.SetupParameter("Battle Result", m_BattleResult.ToString(), 4, ref parameters);
        m_Manager.SetupParameter("Amount of Charge Attacks Used", m_ChargeAttackUsed.ToString(), 5, ref parameters);
        m_Manager.SetupParameter("End Health", m_FinalHealth.ToString(), 6, ref parameters);
        m_Manager.SetupParameter("Health Gained", m_HealthGained.ToString(), 7, ref parameters);
        m_Manager.SetupParameter("Health Lost", m_HealtLost.ToString(), 8, ref parameters);
        m_Manager.SetupParameter("Total Time Spent In Pause Menu", m_TotalPauseDuration.ToString(), 9, ref parameters);
        m_Manager.LogEventWithParameters(AnalyticsEvent.Battle, parameters);
    }

    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    private void LogTotalMonstersKilledEvent()
    {
        // With no kills there are no pairs to send, so no MonstersKilled event goes out at all.
        if (m_EnemyKilledCountByEnemy.Count <= 0)
            return;

        string[] parameters;
        // Two slots per enemy type after the mission id. For example, 3 types give 8 slots, with
        // pairs at 3–4, 5–6 and 7–8 and names numbered from 0.
        int paramCount = 2 + m_EnemyKilledCountByEnemy.Count * 2;
        int i = 0;
        CreateParameterArrayWithMissionId(paramCount, out parameters);
        foreach (var kvp in m_EnemyKilledCountByEnemy)
        {
            int offset = 3 + i * 2;
            m_Manager.SetupParameter("Monster Id " + i, kvp.Key.ToString(), offset, ref parameters);
            m_Manager.SetupParameter("Kill Count " + i, kvp.Value.ToString(), offset + 1, ref parameters);
            i++;
        }
        m_Manager.LogEventWithParameters(AnalyticsEvent.MonstersKilled, parameters);
    }

    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    private void LogPowerUsedInBattleEvent()
    {
        string[] parameters;
        // Same layout as the kills event, but names are numbered from 1. With no equipped powers
        // the count is 2, and the event still goes out carrying only the mission id.
        int paramCount = 2 + m_PowerUsedByPower.Count * 2;
        int i = 1;
        CreateParameterArrayWithMissionId(paramCount, out parameters);
        foreach (var kvp in m_PowerUsedByPower)
        {
            // (i - 1) turns the 1-based name number back into a 0-based pair index, so the first
            // pair lands in slots 3 and 4.
            int offset = 3 + (i - 1) * 2;
            m_Manager.SetupParameter("Power ID " + i, kvp.Key.ToString(), offset, ref parameters);
            m_Manager.SetupParameter(i + " Amount Of Times Used", kvp.Value.ToString(), offset + 1, ref parameters);
            i++;
        }
        m_Manager.LogEventWithParameters(AnalyticsEvent.PowerUsedInBattle, parameters);
    }

    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    private void LogKnightUsedInBattleEvent()
    {
        string[] parameters;
        // Both knights are always reported; a second knight never switched in shows a count of 0.
        CreateParameterArrayWithMissionId(6, out parameters);
        m_Manager.SetupParameter("Knight ID 1", m_FirstKnight.ToString(), 3, ref parameters);
        m_Manager.SetupParameter("Knight 1 Number Of Time Used", m_FirstKnightTimeUsed.ToString(), 4, ref parameters);
        m_Manager.SetupParameter("Knight ID 2", m_SecondKnight.ToString(), 5, ref parameters);
        m_Manager.SetupParameter("Knight 2 Number Of Time Used", m_SecondKnightTimeUsed.ToString(), 6, ref parameters);
        m_Manager.LogEventWithParameters(AnalyticsEvent.KnightUsedInBattle, parameters);
    }

    private void CreateParameterArrayWithMissionId(int aParameterCount, out string[] aParameters)
    {
        m_Manager.CreateParameterArray(aParameterCount, out aParameters, true);
        m_Manager.SetupParameter("Mission Id", m_MissionId.ToString(), 2, ref aParameters);
    }
}

/*
 * Holds boss progression and character level math. BossProgressionManager keeps a list of beaten
 * bosses without duplicates and a weekly boss whose reset time comes from CloudServices; a
 * persistent timer fetches the next time when it expires. When the fetched time differs from the
 * one last used, GenerateNewWeeklyBoss should pick a new boss. CharacterLevelManager turns
 * ProgressionManager's earned XP into a level through a table of XP thresholds, and derives bar
 * fill, mission XP gains, power star totals and equipment levels from the same progression data.
 * InitProgressionTables must run before any level member is read, since they all index the loaded
 * tables.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using FrimaEngine;

/// <summary>
/// Boss progression. Handles beaten bosses and the weekly boss.
/// </summary>
[Serializable]
public class BossProgressionManager
{
    /// <summary>
    /// Init and ClearCurrentProgression call Clear on this list, so it must already exist when
    /// either runs.
    /// </summary>
    public List<EEnemy> m_BossesBeaten;
    /// <summary>
    /// The reset time a weekly boss was last generated for; comparing it with
    /// m_CurrentWeeklyBossTime tells whether a new boss is due.
    /// </summary>
    public double m_LastWeeklyBossTime;
    public double m_CurrentWeeklyBossTime;
    public EEnemy m_CurrentWeeklyBoss;
    public bool m_IsCurrentWeeklyBossBeaten;
    
    /// <summary>
    /// Set by the last cloud reply; while false, IsNeedToSpawnNewWeeklyBoss returns false whatever
    /// the times hold.
    /// </summary>
    private bool m_IsCloudAvailable;

    //Timers
    private PersistentTimer mWeeklyBossResetTimerField = new PersistentTimer("UnnamedTimer");
    public PersistentTimer WeeklyBossResetTimer
    {
        get
        {
            return mWeeklyBossResetTimerField;
        }
    }

    public ReadOnlyCollection<EEnemy> BeatenBosses
    {
        get
        {
            return m_BossesBeaten.AsReadOnly();
        }
    }

    /// <summary>
    /// Resets progression fields but, unlike ClearCurrentProgression, leaves the reset timer and
    /// its listener in place.
    /// </summary>
    public void Init()
    {
        m_BossesBeaten.Clear();
        m_LastWeeklyBossTime = 0.0;
        m_CurrentWeeklyBossTime = 0.0;
        m_CurrentWeeklyBoss = EEnemy.NONE;
        m_IsCurrentWeeklyBossBeaten = false;
    }

    void OnDestroy()
    {
        MonoSingleton<TimeManager>.Instance.UnregisterTimerListener(mWeeklyBossResetTimerField, OnWeeklyBossTimerDone);
    }

    public void UpdateNextWeeklyBossTime()
    {
        // Asynchronous: the fields change only when the callback runs, so callers cannot read the
        // new time right after this call returns.
        CloudServices.Instance.GetWeeklyBossNextTime((EAsyncResult result, double nextReset) =>
        {
            if (result == EAsyncResult.SUCCESS)
            {
                m_CurrentWeeklyBossTime = nextReset;
                // Unregistering before registering keeps the timer from holding two copies of the
                // same listener when this is called again.
                MonoSingleton<TimeManager>.Instance.UnregisterTimerListener(mWeeklyBossResetTimerField, OnWeeklyBossTimerDone);
                mWeeklyBossResetTimerField.Reset();
                // The TimeSpan(long) constructor reads the value as ticks of 100 nanoseconds, so
                // the cloud time is used as a tick count.
                mWeeklyBossResetTimerField.Start(new TimeSpan((long)m_CurrentWeeklyBossTime));
                MonoSingleton<TimeManager>.Instance.RegisterTimerListener(mWeeklyBossResetTimerField, OnWeeklyBossTimerDone, false);
                m_IsCloudAvailable = true;
            }
            else
            {
                UnityEngine.Debug.Log("Could not get next weekly time");
                m_IsCloudAvailable = false;
            }
        });   
    }

    public void ClearCurrentProgression()
    {
        m_BossesBeaten.Clear();
        m_LastWeeklyBossTime = 0.0;
        m_CurrentWeeklyBossTime = 0.0;
        m_CurrentWeeklyBoss = EEnemy.NONE;
        m_IsCurrentWeeklyBossBeaten = false;

        MonoSingleton<TimeManager>.Instance.UnregisterTimerListener(mWeeklyBossResetTimerField, OnWeeklyBossTimerDone);
        mWeeklyBossResetTimerField.Reset();
    }

    public bool IsNeedToSpawnNewWeeklyBoss()
    {
        // For example, after a cloud reply of 5000 while the last generated time is 4000, this
        // returns true until GenerateNewWeeklyBoss copies 5000 across.
        return m_IsCloudAvailable ? m_CurrentWeeklyBossTime != m_LastWeeklyBossTime : false;
    }
    
    public EEnemy GenerateNewWeeklyBoss()
    {
        //Minimum Bosses beaten to get the weekly boss
        if (BeatenBosses.Count < 2)
            return EEnemy.NONE;

        // Random.Range with ints excludes the upper bound, so any beaten boss index from 0 to
        // Count - 1 can be picked.
        m_CurrentWeeklyBoss = BeatenBosses[UnityEngine.Random.Range (0, BeatenBosses.Count)];
        // Recording the time makes IsNeedToSpawnNewWeeklyBoss false until the cloud reports a
        // different reset time.
        m_LastWeeklyBossTime = m_CurrentWeeklyBossTime;
        m_IsCurrentWeeklyBossBeaten = false;
        return m_CurrentWeeklyBoss;
    }

    public void RegisterBeatenBoss(EEnemy aEnemyType)
    {
        // Linear scan that keeps each boss in the list at most once.
        for(int i = 0; i < m_BossesBeaten.Count; ++i)
        {
            if (m_BossesBeaten[i] == aEnemyType)
                return;
        }

        m_BossesBeaten.Add(aEnemyType);
    }

    /// <summary>
    /// Unregisters first; UpdateNextWeeklyBossTime registers again only if the cloud call succeeds.
    /// </summary>
    private void OnWeeklyBossTimerDone(PersistentTimer aTimer)
    {
        MonoSingleton<TimeManager>.Instance.UnregisterTimerListener(mWeeklyBossResetTimerField, OnWeeklyBossTimerDone);
        UpdateNextWeeklyBossTime();
    }
}

/// <summary>
/// Character level.
/// </summary>
[Serializable]
public class CharacterLevel
{
    public int XPRequired;
}

/// <summary>
/// XP gain for mission.
/// </summary>
[Serializable]
public class XPGainForMission
{
    /// <summary>
    /// Used as a half-open range in GetXPGainForMission: LevelMin is inclusive and LevelMax
    /// exclusive.
    /// </summary>
    public int LevelMin;
    public int LevelMax;
    public float EasyMissionXPGain;
    public float RegularMissionXPGain;
    public float HardMissionXPGain;
    public float BossMissionXPGain;
    public float DailyMissionXPGain;
}

public class CharacterLevelManager : MonoSingleton<CharacterLevelManager>
{
    /* Editor */
    public RData m_XPGainForMissionByLevelResource;
    /// <summary>
    /// Loaded by InitProgressionTables only if not null or empty; until then m_LevelList stays
    /// unset.
    /// </summary>
    public RData m_LevelListResource;

    /* Data */
    /// <summary>
    /// Character(Hero) level XP gain resource.
    /// </summary>
    private XPGainForMission[] m_XPGainForMissionByLevel;
    /// <summary>
    /// Entry i holds the total XP needed to reach index i, going by how CharacterLevelIndex
    /// compares EarnedXP with the next entry.
    /// </summary>
    private CharacterLevel[] m_LevelList;

    public void InitProgressionTables()
    {
        if (!RData.IsNullOrEmpty(m_XPGainForMissionByLevelResource))
            m_XPGainForMissionByLevel = (m_XPGainForMissionByLevelResource.target as XpGainFromMissionTable).Table;
        if (!RData.IsNullOrEmpty(m_LevelListResource))
            m_LevelList = (m_LevelListResource.target as CharacterLevelTable).Table;
    }

    /// <summary>
    /// Gets the character level.
    /// </summary>
    /// <value>The level.</value>
    public int CharacterLevelIndex
    {
        get
        {
            int i = 0;

            for (i = 0; i < m_LevelList.Length - 1; i++)
            {
                // Finds the first entry whose next requirement is above the earned XP. With
                // requirements [0, 100, 250] and 120 XP this gives index 1, which is level 2; at
                // 250 XP or more, the last entry.
                if (ProgressionManager.Instance.EarnedXP < m_LevelList[i + 1].XPRequired)
                {
                    break;
                }
            }

            // With an empty table the loop does not run and this returns 0.
            return  (UnityEngine.Mathf.Min(i, m_LevelList.Length));
        }
    }

    public int CharacterLevel
    {
        get
        {
            return CharacterLevelIndex + 1;
        }
    }

    /// <summary>
    /// Indexes the table directly with no bounds check.
    /// </summary>
    public int GetLevelXPRequired(int aLevel)
    {
        return m_LevelList[aLevel].XPRequired;
    }

    /// <summary>
    /// Sums star counts over unlocked powers only; a power without a progression adds nothing.
    /// </summary>
    public int PowerFamilyLevels
    {
        get
        {
            int powerLevels = 0;
            
            PowerProgressionManager powerProgressionManager = ProgressionManager.PowerProgressionManager;
            // Check for familyLevels powers
            foreach (EPower powerID in powerProgressionManager.UnlockedPower)
            {
                PowerProgression prog = powerProgressionManager.GetProgression(powerID);
                if (prog != null)
                    powerLevels += prog.StarCount;
            }

            return powerLevels;
        }
    }

    /// <summary>
    /// Unlike PowerFamilyLevels, this walks all powers of the color, unlocked or not, skipping
    /// those with no progression.
    /// </summary>
    public int GetPowerFamilyLevelsByColor(EPowerColor aPowerColor)
    {
        int powerLevels = 0;

        foreach (PowerData power in PowerUtil.GetAllPower())
        {
            if (power.PowerColor == aPowerColor)
            {
                PowerProgression prog = ProgressionManager.PowerProgressionManager.GetProgression(power.PowerID);
                if (prog != null)
                    powerLevels += ProgressionManager.PowerProgressionManager.GetProgression(power.PowerID).StarCount;
            }
        }

        return powerLevels;
    }

    /// <summary>
    /// For example, if one knight's four slots sum to 6 and another's to 8, the result is 8, not
    /// 14.
    /// </summary>
    public int EquipmentLevels
    {
        get
        {
            // -------- EQUIPMENT PROGRESSION----------
            // count the number of Equipments Level of any Knight, the one with the most Equipment wins
            int equipmentLevels = 0;
            equipmentLevels = UnityEngine.Mathf.Max(EquipmentLevelsByKnight(EKnightType.Aaron), EquipmentLevelsByKnight(EKnightType.Axl));
            equipmentLevels = UnityEngine.Mathf.Max(equipmentLevels, EquipmentLevelsByKnight(EKnightType.Clay));
            equipmentLevels = UnityEngine.Mathf.Max(equipmentLevels, EquipmentLevelsByKnight(EKnightType.Lance));
            equipmentLevels = UnityEngine.Mathf.Max(equipmentLevels, EquipmentLevelsByKnight(EKnightType.Macy));

            return equipmentLevels;
        }
    }

    /// <summary>
    /// Gets the current level.
    /// </summary>
    /// <value>The current level.</value>
    public CharacterLevel CurrentLevel
    {
        get
        {
            // Indexes with CharacterLevel, which is CharacterLevelIndex + 1, so this is the
            // threshold of the next entry: for [0, 100, 250, 500] and 120 XP it is 250.
            return m_LevelList[CharacterLevel];
        }
    }

    /// <summary>
    /// Gets the last level.
    /// </summary>
    /// <value>The last level.</value>
    public CharacterLevel LastLevel
    {
        get
        {
            if (CharacterLevel < 1)
            {
                return m_LevelList[0];
            }
            // Entry at CharacterLevelIndex, the threshold already reached: 100 in the example
            // above.
            return m_LevelList[CharacterLevel - 1];
        }
    }

    /// <summary>
    /// Gets the next level.
    /// </summary>
    /// <value>The next level.</value>
    public CharacterLevel NextLevel
    {
        get
        {
            // Within range this is the same entry as CurrentLevel; past the end it falls back to
            // the last entry.
            if (CharacterLevel < m_LevelList.Length)
            {
                return m_LevelList[CharacterLevel];
            }

            return  m_LevelList[m_LevelList.Length -1];
        }
    }

    public XPGainForMission GetXPGainForMission(int aCharacterLevel)
    {
        // Defaults to the last row, so a level above every range uses it. With rows [1,10) and
        // [10,20), level 10 picks the second row and level 25 the last one.
        XPGainForMission gainForMission = m_XPGainForMissionByLevel [m_XPGainForMissionByLevel.Length - 1];

        for (int i = 0; i < m_XPGainForMissionByLevel.Length; ++i)
        {
            if (m_XPGainForMissionByLevel [i].LevelMin <= aCharacterLevel && m_XPGainForMissionByLevel [i].LevelMax > aCharacterLevel)
            {
                gainForMission = m_XPGainForMissionByLevel[i];
                break;
            }
        }

        return gainForMission;
    }

    /// <summary>
    /// Determines whether this instance is max character level.
    /// </summary>
    /// <returns><c>true</c> if this instance is max character level; otherwise, <c>false</c>.</returns>
    public bool IsMaxCharacterLevel
    {
        get
        {
            // Compares CharacterLevel, which is index + 1, with the last index: for a four-entry
            // table it is true at index 2.
            return CharacterLevel == m_LevelList.Length - 1;
        }
    }

    protected override void Init()
    {

    }

    /// <summary>
    /// Adds the current levels of the four equipment slots for one knight.
    /// </summary>
    private int EquipmentLevelsByKnight(EKnightType aKnightType)
    {
        int lsum = ProgressionManager.Instance.EquipmentProgression.GetCurrentEquipmentSlotLevelForKnight(EBlueprintEquipmentSlotType.Armor, aKnightType);
        lsum += ProgressionManager.Instance.EquipmentProgression.GetCurrentEquipmentSlotLevelForKnight(EBlueprintEquipmentSlotType.Helmet, aKnightType);
        lsum += ProgressionManager.Instance.EquipmentProgression.GetCurrentEquipmentSlotLevelForKnight(EBlueprintEquipmentSlotType.ShoulderPads, aKnightType);
        lsum += ProgressionManager.Instance.EquipmentProgression.GetCurrentEquipmentSlotLevelForKnight(EBlueprintEquipmentSlotType.Weapon, aKnightType);

        return lsum;
    }

    /// <summary>
    /// Fraction of the current level's XP span, clamped at 1. With thresholds 100 and 250 and 120
    /// XP it gives 20 / 150, about 0.13; adding 200 XP gives 220 / 150, clamped to 1.
    /// </summary>
    public float GetExperienceBarFillAmount(int aExperienceToAdd = 0)
    {
        if (CharacterLevelManager.Instance.IsMaxCharacterLevel)
        {
            return 1;
        }

        float currentLevelXPRequired = CharacterLevelManager.Instance.CurrentLevel.XPRequired;
        float lastLevelXPRequired = CharacterLevelManager.Instance.LastLevel.XPRequired;
        float totalEarningXPAcc = ProgressionManager.Instance.EarnedXP;

        float currentLevelXP = totalEarningXPAcc - lastLevelXPRequired;
        float currentLevelXPInterval = currentLevelXPRequired - lastLevelXPRequired;

        float fillAmount = 0;
        // Two equal thresholds would give a zero span; the fill stays 0 and an error is logged.
        if (currentLevelXPInterval != 0)
        {
            fillAmount = (currentLevelXP + aExperienceToAdd) / currentLevelXPInterval;
            if (fillAmount > 1)
                fillAmount = 1;
        }
        else
            UnityEngine.Debug.LogError("CombatResultScreenWin::AddExperience() Avoided division by 0 this shouldn't happen!");

        return fillAmount;
    }
}

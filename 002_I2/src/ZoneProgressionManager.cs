/*
 * Serializable record of which zones are unlocked and which world-map zones have active touch
 * points, plus the timer that respawns those touch points. m_UnlockedZone is indexed by EZone
 * value, but m_ActiveTouchPointZone is indexed by position in WorldMapManager.m_Zones. When the
 * timer completes, it restarts with the daily wait and, unless m_FirstTimeSerialized is set,
 * respawns and saves.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using FrimaEngine;

[Serializable]
public class ZoneProgressionManager
{
    public bool[] m_UnlockedZone;

    public TimeSpanExposed m_DailyTouchPointVideoWaitTime;
    public PersistentTimer m_TouchPointVideoTimer;
    public bool[] m_ActiveTouchPointZone;
    public bool m_FirstTimeSerialized = true;

    public event Action<EZone> OnZoneUnlocked;

    public void Init()
    {
        // Replaces whatever timer object is held with a new PersistentTimer named TouchPointTimer.
        m_TouchPointVideoTimer = new PersistentTimer("TouchPointTimer");
    }

    public void UnlockZone(EZone aZone, bool aSaveProgression)
    {
        // A zone that is already unlocked is ignored, so repeat calls neither save again nor raise
        // OnZoneUnlocked twice. The save happens before listeners are notified.
        if (!IsZoneUnlocked(aZone))
        {
            m_UnlockedZone[(int)aZone] = true;

            if (aSaveProgression)
                MonoSingleton<SaveManager>.Instance.SaveGameData();
            if (OnZoneUnlocked != null)
                OnZoneUnlocked(aZone);
        }
    }

    public bool IsZoneUnlocked(EZone aZone)
    {
        return m_UnlockedZone[(int)aZone];        
    }

    public void ClearCurrentProgression()
    {
        // Only the unlock flags are cleared; the touch-point flags and the timer stay as they are.
        Array.Clear(m_UnlockedZone, 0, m_UnlockedZone.Length);
    }

    public void RespawnTouchPoint()
    {
        List<WorldZone> zones = MonoSingleton<WorldMapManager>.Instance.m_Zones;

        MonoSingleton<TimeManager>.Instance.UnregisterTimerListener(m_TouchPointVideoTimer, OnTimerCompleted);

        for (int i = 0; i < zones.Count; i++)
        {
            // Zones without a spawn manager end up marked inactive; the others are reset, filled
            // to TouchPointSpawnMaxCount and marked active.
            m_ActiveTouchPointZone[i] = false;

            if (zones[i].m_SpawnManager != null)
            {
                zones[i].m_SpawnManager.ResetTouchPoint();

                zones[i].m_SpawnManager.SpawnTouchPoint(zones[i].m_SpawnManager.TouchPointSpawnMaxCount);

                m_ActiveTouchPointZone[i] = true;
            }
        }
        
        MonoSingleton<TimeManager>.Instance.RegisterTimerListener(m_TouchPointVideoTimer, OnTimerCompleted, false);
        
        // Save it.
        MonoSingleton<SaveManager>.Instance.SaveGameData();

        Debug.Log("TouchPointSave");
    }

    void OnTimerCompleted(PersistentTimer aTimer)
    {
        if (MonoSingleton<WorldMapManager>.IsInstantiated)
        {
            aTimer.Reset();
            aTimer.Start(DailyTouchPointVideoWaitTime);
            
            // While m_FirstTimeSerialized is true, the timer only restarts and no touch points
            // respawn.
            if (!m_FirstTimeSerialized)
                RespawnTouchPoint();
        }
    }

    public TimeSpan DailyTouchPointVideoWaitTime
    {
        get
        {
            // TimeSpan normalizes overflow, so 0 h, 90 min, 0 s becomes 1 h 30 min.
            return new TimeSpan(m_DailyTouchPointVideoWaitTime.m_Hours, m_DailyTouchPointVideoWaitTime.m_Minutes, m_DailyTouchPointVideoWaitTime.m_Seconds);
        }
    }

    public void SaveTouchPointActiveState(EZone aZone)
    {
        bool found = false;        
        int i = 0;
        List<WorldZone> worldZone = MonoSingleton<WorldMapManager>.Instance.m_Zones;

        // Linear search for aZone's position in m_Zones, which is the index that
        // m_ActiveTouchPointZone uses.
        while (i < worldZone.Count && !found)
        {
            if (worldZone[i].m_Zone == aZone)
                found = true;
            else
                i++;
        }

        ZoneProgressionManager zoneManager = MonoSingleton<ProgressionManager>.Instance.ZoneProgression;
        // Writes into the ZoneProgression held by ProgressionManager rather than into this
        // instance's fields.
        zoneManager.m_ActiveTouchPointZone[i] = false;

        MonoSingleton<SaveManager>.Instance.SaveGameData();
    }

    public void SetTouchPointWithSave()
    {
        ZoneProgressionManager zoneManager = MonoSingleton<ProgressionManager>.Instance.ZoneProgression;
        List<WorldZone> worldZone = MonoSingleton<WorldMapManager>.Instance.m_Zones;
        bool[] activeTouchPointZone = zoneManager.m_ActiveTouchPointZone;
        for (int i = 0; i < worldZone.Count; ++i)
        {            
            // Restores touch points from the saved flags only, without touching the timer or
            // saving.
            if (worldZone[i].m_SpawnManager != null && activeTouchPointZone[i])
            {
                worldZone[i].m_SpawnManager.ResetTouchPoint();
                worldZone[i].m_SpawnManager.SpawnTouchPoint(worldZone[i].m_SpawnManager.TouchPointSpawnMaxCount);
            }
        }
    }

    public void SetupProgressionAfterLoadedSaveData()
    {
        MonoSingleton<TimeManager>.Instance.UnregisterTimerListener(m_TouchPointVideoTimer, OnTimerCompleted);
        MonoSingleton<TimeManager>.Instance.RegisterTimerListener(m_TouchPointVideoTimer, OnTimerCompleted, false);
    }
}

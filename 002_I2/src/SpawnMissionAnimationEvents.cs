/*
 * Steps through the MissionSpawnList of a CombatSpawnManager found by name, spawning mission cubes
 * one at a time and flashing an effect at a slot. InitializeSpawnMissions must run first to set
 * the manager name and reset the shared index. Each SpawnMission call then advances that index,
 * which SpawnMissionFX also reads. The manager named OnboardingSpawnManager gets special handling
 * for its first two slots.
 */
using UnityEngine;

public class SpawnMissionAnimationEvents : MonoBehaviour 
{
    private const int m_SecondMission = 1;
    private const string m_OnboardingSpawnManagerName = "OnboardingSpawnManager";
    private int m_MissionIndex = 0;
    private string m_CombatSpawnManagerName;
    public GameObject m_FX;
    private GameObject m_lastFX;

    private bool IsOnboardingFirstMission(string aCombatSpawnManagerName, int aMissionIndex)
    {
        return aMissionIndex == 0 && aCombatSpawnManagerName == m_OnboardingSpawnManagerName;
    }

    public void InitializeSpawnMissions(string combatSpawnManagerName) 
    {
        m_CombatSpawnManagerName = combatSpawnManagerName;
        m_MissionIndex = 0;
    }

	public void SpawnMission () 
    {
        GameObject spawnManager = GameObject.Find(m_CombatSpawnManagerName);
        if(spawnManager != null)
        {
            CombatSpawnManager combatSpawnManager = spawnManager.GetComponent<CombatSpawnManager>();
            if(combatSpawnManager != null)
            {
                // Skips empty slots. When only empty slots remain, the method returns before the
                // increment at the end, leaving the index at the list count.
                while (m_MissionIndex < combatSpawnManager.MissionSpawnList.Count && combatSpawnManager.MissionSpawnList[m_MissionIndex] == null)
                {
                    m_MissionIndex ++;
                }

                if (m_MissionIndex >= combatSpawnManager.MissionSpawnList.Count) 
                    return;

                // Logs a breadcrumb naming the mission, which needs m_MissionData to target a
                // MissionData for the member access to succeed.
                CrittercismManager.Instance.LoggingBreadcrumbs(CrittercismManager.Instance.m_MissionNodeUnlockBC + (combatSpawnManager.MissionSpawnList[m_MissionIndex].m_MissionData.target as MissionData).m_MissionNameID + " Camera Animation");
                CombatCube missionSpawn = combatSpawnManager.MissionSpawnList[m_MissionIndex];
                combatSpawnManager.SpawnCombat(combatSpawnManager.MissionSpawnList[m_MissionIndex].FightData, missionSpawn);
                // The onboarding first mission keeps its cube as spawned; every other spawned cube
                // is set inactive.
                if (IsOnboardingFirstMission(m_CombatSpawnManagerName, m_MissionIndex) == false)
                {
                    combatSpawnManager.MissionSpawnList[m_MissionIndex].SetInactiveCombatCube();
                }

                // For the onboarding manager, slot 1 is reactivated on every call, which needs at
                // least two slots.
                if (m_CombatSpawnManagerName == m_OnboardingSpawnManagerName)
                {
                    combatSpawnManager.MissionSpawnList[m_SecondMission].SetActiveCombatCubeFromInactive();
                }
            }
        }
        // Runs even when the manager or its component is missing, so the index still moves one
        // step.
        m_MissionIndex ++;
    }

    public void SpawnMissionFX () 
    {
        GameObject spawnManager = GameObject.Find(m_CombatSpawnManagerName);
        if(spawnManager != null)
        {
            CombatSpawnManager combatSpawnManager = spawnManager.GetComponent<CombatSpawnManager>();
            if(combatSpawnManager != null)
            {
                if (m_FX == null)
                    return;
                if(m_lastFX)
                {
                   Destroy(m_lastFX);
                }
                // Uses m_MissionIndex as it stands, so after a SpawnMission call this is the slot
                // after the one just spawned. The previous effect instance is destroyed first, so
                // only one is live.
                m_lastFX = Instantiate(m_FX, combatSpawnManager.MissionSpawnList[m_MissionIndex].transform.position, Quaternion.identity) as GameObject;
                GameAudioManager.Instance.Play3DSound("MarkerFlash_SFX", combatSpawnManager.MissionSpawnList[m_MissionIndex].transform.position);
            }
        }
    }

    public void ActivateFirstMission()
    {
        GameObject spawnManager = GameObject.Find(m_CombatSpawnManagerName);
        if (spawnManager == null) 
            return;

        CombatSpawnManager combatSpawnManager = spawnManager.GetComponent<CombatSpawnManager>();
        if(combatSpawnManager != null)
        {
            // Finds the first non-empty slot without touching m_MissionIndex. For the onboarding
            // manager, slot 0 is marked completed instead of activated.
            int i = 0;
            while (i < combatSpawnManager.MissionSpawnList.Count && combatSpawnManager.MissionSpawnList[i] == null)
            {
                i++;
            }

            if (i >= combatSpawnManager.MissionSpawnList.Count)
                return;

            if(IsOnboardingFirstMission(m_CombatSpawnManagerName, i))
            {
                combatSpawnManager.MissionSpawnList[i].SetCompletedCombatCube();
            }
            else
            {
                combatSpawnManager.MissionSpawnList[i].SetActiveCombatCubeFromInactive();
            }
        }
    }
}

/*
 * Progression cheats: level up the team, unlock all missions, jump to a tutorial step typed into
 * an input field, and mark every mission of a world-map zone as complete. CompleteZone walks the
 * zone's mission cubes, completes each cube with valid fight data, re-enables it and refreshes the
 * map. PrepareWeeklyBoss builds on this by completing the onboarding zone and then registering a
 * boss as beaten.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ProgressionCheatsPanel : CheatSectionPanel {

    public InputField TutorialStepInput;
    public Text      TutorialStepInfo;

	/// <summary>
	/// Levels up team.
	/// </summary>
	public void LevelUpTeam()
	{
		// Adds exactly the XP still missing for the next level; for example, 500 required with 320
		// earned adds 180.
		FrimaEngine.MonoSingleton<ProgressionManager>.Instance.AddEarnedXp(FrimaEngine.MonoSingleton<CharacterLevelManager>.Instance.NextLevel.XPRequired - FrimaEngine.MonoSingleton<ProgressionManager>.Instance.EarnedXP, false);
	}
	
	/// <summary>
	/// Unlocks all level.
	/// </summary>
	public void UnlockAllLevel()
	{
		FrimaEngine.MonoSingleton<TutorialManager>.Instance.UnlockAllMissionOnMap();		
	}
    
    public void SetTutorialStep()
    {
        // int.Parse throws on empty or non-numeric input, so the field must hold an integer.
        FrimaEngine.MonoSingleton<TutorialManager>.Instance.SetTutorialStep(int.Parse(TutorialStepInput.text));
    }

    public void OnTutorialStepChange()
    {
        int lCurrentStepIndex = int.Parse(TutorialStepInput.text);

        string lCurrentStepName = string.Empty;

        // Only indices 0 to Length-1 show a step name; with 5 steps, an input of 5 or -1 leaves
        // the info text empty.
        if ((-1 < lCurrentStepIndex) && (lCurrentStepIndex < FrimaEngine.MonoSingleton<TutorialManager>.Instance.TutorialStepList.Length))
        {
            lCurrentStepName = FrimaEngine.MonoSingleton<TutorialManager>.Instance.TutorialStepList[lCurrentStepIndex].name;
        }

        TutorialStepInfo.text = lCurrentStepName;
    }

	/// <summary>
	/// Completes the onboarding zone.
	/// </summary>
	public void CompleteOnboardingZone()
    {
		CompleteZone(EZone.Onboarding);
	}
	
	/// <summary>
	/// Completes the zone.
	/// </summary>
	/// <param name='aZone'>
	/// The zone to complete
	/// </param>
	private void CompleteZone(EZone aZone)
    {
		// Does nothing when no world map is loaded; otherwise only the first zone matching aZone
		// is processed before the loop breaks.
		if(FrimaEngine.MonoSingleton<WorldMapManager>.IsInstantiated) {
            for(int i = 0; i < FrimaEngine.MonoSingleton<WorldMapManager>.Instance.m_Zones.Count; ++i) {
                if(FrimaEngine.MonoSingleton<WorldMapManager>.Instance.m_Zones[i].m_Zone == aZone) {
                    List<CombatCube> lCombatCubeList = FrimaEngine.MonoSingleton<WorldMapManager>.Instance.m_Zones[i].m_SpawnManager.MissionSpawnList;
                    foreach(CombatCube lCombatCube in lCombatCubeList) {
                        GameObject lCombatCubeObject = lCombatCube.gameObject;
                        if(lCombatCube.FightData != null) {
                            FrimaEngine.MonoSingleton<ProgressionManager>.Instance.CompleteMission(lCombatCube.FightData.Id, lCombatCube.FightData.MissionOrder);

                            //fix the incomplete quest
                            if(lCombatCubeObject.transform.parent != null) {
                                // Reactivates the cube's parent and enables its collider, so the
                                // completed mission cube is shown and can receive hits again.
                                lCombatCubeObject.transform.parent.gameObject.SetActive(true);
                            }

                            lCombatCubeObject.GetComponent<Collider>().enabled = true;
                        } else {
                            Debug.LogWarning("Invalid fight data set on Combat Cube with " + lCombatCubeObject.name);
                        }
                    }
                    break;
                }
            }

            if (FrimaEngine.MonoSingleton<WorldMapManager>.Instance != null)
            {
                // Refreshes zone state after the missions are completed, so the map reflects them.
                FrimaEngine.MonoSingleton<WorldMapManager>.Instance.UpdateWorldZones();
            }
		}
	}
	
	/// <summary>
	/// Prepares the weekly boss.
	/// </summary>
	public void PrepareWeeklyBoss() {
		CompleteOnboardingZone();
		FrimaEngine.MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.RegisterBeatenBoss(EEnemy.BEAST_MASTER_VEHICLE);
	}
}

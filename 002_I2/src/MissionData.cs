/*
 * ScriptableObject holding one mission's setup: scene, rewards, requirements, loot tables, combat
 * zones and presentation flags. It also picks weighted random enemies. NormalizeSpawnChance
 * rewrites the raw ChanceToSpawn weights in place as cumulative thresholds. GetEnemyToSpawn then
 * draws a number against those thresholds, so a list must be normalized before drawing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using FrimaEngine;

public class MissionData : ScriptableObject
{
	public LocalizationID   m_MissionNameID;
	public LocalizationID 	m_MissionDescriptionID;
	public EScene			m_Scene;

	public EMusic m_MissionIntroMusic = EMusic.InBetweenBattleMusic;

	public FrimaEngine.RData m_IntroSequence;
	public FrimaEngine.RData m_MissionEndEvent;
	public int				EndBattleLoot;
	public int				EndBattleXP;
	public EBattleType		BattleType;
	public EEnemy	MinibossEnemyType;
	public int              BattleLevelRequirement;
    public EFortrexIntroType m_FortrexIntroType = EFortrexIntroType.Fortrex;
    public EKnightType m_KnightSpecificBattle = EKnightType.None;
	public List<EKnightType> KnightRequirement;
	public int              MissionOrder;
	[Range(0.0f, 1.0f)]
	public float            m_OverrideBlueprintWinChance;

	public List<RData>		m_FirstTimeLootTableList;   
	public List<RData>		m_LootTableList;   

	public ETutorialStep	MinimumTutorialStep;

	public List<CombatZoneConfig> m_CombatZoneConfigList = new List<CombatZoneConfig>();
	public EEnemy[]			m_AdditionnalEnnemiesToPreload;
	public EScene			m_OverrideEndLevelNextScene;

	public bool m_IsWeeklyBoss;

	public ELoadingScreenSprite m_LoadingScreenSprite;

	[HideInInspector]
	public bool	m_IsRandomBattle;

	public bool m_ShowLegoPopup;
	public bool m_RollCredits;

	public EnemySpawnData GetEnemyToSpawn(List<EnemySpawnData> aEnemyList)
	{
		EnemySpawnData enemyToSpawn = null;
		// Float Random.Range can return both 0 and 1. With the strict comparisons below, a draw
		// equal to a threshold, including 1.0 at the last one, matches nothing and yields the NONE
		// placeholder.
		float spawnChance = UnityEngine.Random.Range(0.0f, 1.0f);
		for( int i = 0; i < aEnemyList.Count; ++i)
		{
			if (i > 0)
			{
				// With thresholds 0.25 and 1.0, a draw of 0.6 fails the first test and falls
				// between them, so the second entry is picked.
				if (spawnChance > aEnemyList[i-1].ChanceToSpawn && spawnChance < aEnemyList[i].ChanceToSpawn)
				{
					enemyToSpawn = aEnemyList[i];
					break;
				}
			}
			else if (spawnChance < aEnemyList[i].ChanceToSpawn)
			{
				enemyToSpawn = aEnemyList[i];
				break;
			}
		}

		if (enemyToSpawn == null)
		{
			enemyToSpawn = new EnemySpawnData();
			enemyToSpawn.Enemy = EEnemy.NONE;
			enemyToSpawn.ChanceToSpawn = 0.0f;
			enemyToSpawn.SpawnPointToUse = 0;
		}

		return enemyToSpawn;
	}
	
	public void NormalizeSpawnChance(List<EnemySpawnData> aEnemyList)
	{
		float totalChance = 0;
		for (int i = 0; i < aEnemyList.Count; ++i)
		{
			totalChance += aEnemyList[i].ChanceToSpawn;
		}
		
		float cumulativeChance = 0;
		for (int i = 0; i < aEnemyList.Count; ++i)
		{
            // Elite weights count toward the total but keep their raw values and do not advance
            // the running sum. With only non-elite weights 1 and 3, they become 0.25 and 1.0.
            if (!aEnemyList[i].IsElite)
            {
			    aEnemyList[i].ChanceToSpawn /= totalChance;	
			    cumulativeChance += aEnemyList[i].ChanceToSpawn;
			    aEnemyList[i].ChanceToSpawn = cumulativeChance;
            }
		}
	}

    /// <summary>
    /// Runtime lock state, writable only through SetMissionLock.
    /// </summary>
    public EMissionLock MissionLock { get; private set; }

    public void SetMissionLock(EMissionLock aMissionLock)
    {
        MissionLock = aMissionLock;
    }

    public int Id
    {
        get { return MissionOrder; }
    }
}

/*
 * ScriptableObject describing a randomly generated battle. It holds ranges for zone count, spawns,
 * delays and radius, the enemy and miniboss pools, wave-type probabilities and loot tables. Its
 * text comes from a RandomBattleText asset referenced through m_BattleTextData.
 */
using UnityEngine;
using System.Collections.Generic;
using FrimaEngine;


public class RandomBattleData : ScriptableObject
{
	public RData m_BattleTextData;
	public EScene          m_Scene;
	public int				RecommendedLevel;
	public EBattleType	    BattleType;
	public Range			CombatZonesCount;
	public List<EnemySpawn>	EnemyAvailableForFight;
	public Range			EnemyWaveSpawn;
	public Range			InitialEnemySpawn;
	public Range			EnemyQuantityToSpawn;
	public Range			EnemyDelayBetweenSpawn;
	public Range			EnemyNextWaveDelay;
	public Range			EnemySpawnRadius;
	public Range			EnemyChanceToSpawn;
	public List<NextWaveConditionProbability> WaveTypeProbabilityList;
	public int				MaxEliteMinionInAWave;
	[Range(0.0f, 1.0f)]
	public List<EEnemy> MiniBossEnemy;
	public List<RData>		m_FirstTimeLootTableList;
	public List<RData>		m_LootTableList;
    public RData			m_IntroSequence;

    RandomBattleText m_BattleText;
    public RandomBattleText BattleText
    {
        get
        {
            // Resolved on first access and cached. If the target is not a RandomBattleText, the
            // cast gives null and the lookup repeats on later calls.
            if (m_BattleText == null)
            {
                m_BattleText = m_BattleTextData.target as RandomBattleText;
            }
            return m_BattleText;
        }
    }
}

[System.Serializable]
public class NextWaveConditionProbability
{
	public ENextWaveCondition WaveType;
	[Range(0.0f, 1.0f)]
	public float Probability;
}

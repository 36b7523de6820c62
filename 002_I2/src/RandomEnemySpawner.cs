/*
 * Spawns a random number of enemies at configured spawn points and picks each enemy's type by
 * weighted chance. Start either schedules an automatic spawn one second later or leaves
 * SpawnEnemies to be called manually. SpawnEnemies first counts how many enemies each chosen point
 * receives. It then spawns a single enemy on the point itself, or spreads several evenly on a
 * 2.5-unit circle around it. Every created enemy is kept in m_EnemyList.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;

public class RandomEnemySpawner : MonoBehaviour
{
    [System.Serializable]
    public struct BeastMasterPillarSpawnSetup
    {
        /// <summary>
        /// A relative weight, not a true percentage. Weights of 30 and 10 give 75% and 25%.
        /// </summary>
        public float m_ChancePerc;
        public EEnemy m_EnemyType;
    }

    public BeastMasterPillarSpawnSetup[] m_SpawnSetup;
    public Transform[] m_SpawnPoints;
    public int m_MinSpawnQty;
    public int m_MaxSpawnQty;
    public bool m_CanSpawnAtSamePoint;
    public bool m_SpawnManually;
    
    private List<EnemyController> m_EnemyList;

    void Start()
    {
        // SpawnEnemy adds to this list, so it must not be called before Start has run.
        m_EnemyList = new List<EnemyController>();

        if (!m_SpawnManually)
        {
            StartCoroutine("DelayAutomaticSpawn");
        }
    }

    public EnemyController SpawnEnemy(Vector3 aPosition)
    {
        EnemyController tEnemy = MonoSingleton<EnemySpawnManager>.Instance.CreateEnemy(GetEnemyType(), aPosition, null, false, true, false, false);
        m_EnemyList.Add(tEnemy);
        return tEnemy;
    }

    IEnumerator DelayAutomaticSpawn()
    {
        yield return new WaitForSeconds(1.0f);
        SpawnEnemies();
    }

    public void SpawnEnemies()
    {
        List<Transform> tAvailableSpawnPoints = new List<Transform>(m_SpawnPoints);
        Dictionary<Transform, int> tDictionarySpawnsPerPoint = new Dictionary<Transform, int>();
        // The integer Range excludes its maximum, so the +1 makes m_MaxSpawnQty reachable. For
        // example, min 2 and max 4 yields 2, 3 or 4.
        int tRandom = UnityEngine.Random.Range(m_MinSpawnQty, m_MaxSpawnQty + 1);

        for (int i = 0; i < tRandom; i++)
        {
            int tRandomIndex = UnityEngine.Random.Range(0, tAvailableSpawnPoints.Count);
            Transform tTransform = tAvailableSpawnPoints[tRandomIndex];
            // With removal on, each point is used at most once, so the drawn count must not exceed
            // m_SpawnPoints.Length. Otherwise the list empties before the loop ends.
            if (!m_CanSpawnAtSamePoint)
            {
                tAvailableSpawnPoints.RemoveAt(tRandomIndex);
            }

            if(!tDictionarySpawnsPerPoint.ContainsKey(tTransform))
            {
                tDictionarySpawnsPerPoint.Add(tTransform, 1);
            }
            else
            {
                tDictionarySpawnsPerPoint[tTransform] = tDictionarySpawnsPerPoint[tTransform] + 1;
            }
        }

        foreach(KeyValuePair<Transform, int> tKVP in tDictionarySpawnsPerPoint)
        {
            if(tKVP.Value == 1)
            {
                SpawnEnemy(tKVP.Key.position);
            }
            else
            {
                for(int i = 0; i < tKVP.Value; ++i)
                {
                    // 360 / count is integer division. Three enemies land at 0, 120 and 240
                    // degrees; seven step by 51 degrees.
                    SpawnEnemy(RandomCircle(tKVP.Key.position, 2.5f, i * (360 / tKVP.Value)));
                }
            }
        }
    }

    Vector3 RandomCircle(Vector3 aCenter, float aRadius, float aAngleDegree)
    {
        Vector3 tPositionToSpawn;
        // Sine drives x and cosine drives z, so 0 degrees points along +z; height is kept from the
        // center.
        tPositionToSpawn.x = aCenter.x + aRadius * Mathf.Sin(aAngleDegree * Mathf.Deg2Rad);
        tPositionToSpawn.y = aCenter.y;
        tPositionToSpawn.z = aCenter.z + aRadius * Mathf.Cos(aAngleDegree * Mathf.Deg2Rad);

        return tPositionToSpawn;
    }

    public EEnemy GetEnemyType()
    {
        var tRandomLimit = 0.0f;

        for (int i = 0; i < m_SpawnSetup.Length; i++)
        {
            tRandomLimit += m_SpawnSetup[i].m_ChancePerc;
        }

        // Draws a point on the summed weights. With weights 30 and 10 and a draw of 35, the
        // running total is 30 (not above 35) and then 40, so the second type is chosen.
        var tCaluclatedLimit = UnityEngine.Random.Range(0.0f, tRandomLimit);

        // This default requires at least one entry. It is also the result if the draw equals the
        // total, since the comparison below is strict.
        EEnemy tGenerateType = m_SpawnSetup[0].m_EnemyType;

        var tParameterCounter = 0.0f;

        for (int i = 0; i < m_SpawnSetup.Length; i++)
        {
            tParameterCounter = tParameterCounter + m_SpawnSetup[i].m_ChancePerc;

            if (tParameterCounter > tCaluclatedLimit)
            {
                tGenerateType = m_SpawnSetup[i].m_EnemyType;
                break;
            }
        }

        return tGenerateType;
    }
}

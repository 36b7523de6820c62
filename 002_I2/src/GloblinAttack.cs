/*
 * Throws globlins from a spawn point and turns each landing into a spawned enemy. Init stores
 * settings and starts PlayEffect, which launches a random number of projectiles on ballistic arcs
 * toward points around the spawn point and then waits until each one has produced an enemy. Each
 * projectile's OnEnemySpawn event starts SpawnEnemy, which plays a spawn effect, creates the enemy
 * and then increments m_SpawnDone to release PlayEffect. With power data the spawns are goblins
 * allied to the caster with scaled stats and a limited lifetime; without data, defaults and a
 * RandomEnemySpawner type are used and the object destroys itself when done.
 */
using System.Collections;
using FrimaEngine;
using UnityEngine;

public class GloblinAttack : MonoBehaviour
{
    private const string PLAY_EFFECT_ID = "PlayEffect";

    private const float LAUNCH_FX_LIFETIME = 3.0f;
    private const float LAUNCH_FX_FADETIME = 1.0f;
    private const float SPAWN_FX_LIFETIME = 3.0f;
    private const float SPAWN_FX_FADETIME = 1.0f;
    private const float SPAWN_DELAY = 3.5f;
    private const float APPLY_EFFECT_DELAY = 0.1f;
    private const float SPAWNER_DELAY = 1.0f;
    private const float DEFAULT_SPAWN_RANGE = 3f;
    private const float DEFAULT_MAX_SPAWN_HEIGHT = 4f;

    public int m_SpawnCount = 3;

    public GameObject m_FXCasting;
    public GameObject m_FXSpin;

    public Transform m_SpawnPoint;

    /// <summary>
    /// Enemies created so far in this run; PlayEffect waits on it, and it shortens each later
    /// ally's lifetime.
    /// </summary>
    private int m_SpawnDone;

    private float m_SpawnRange;
    private float m_MaxSpawnHeight;

    public RData m_LaunchEffect;
    public RData m_SpawnEffect;
    public RData m_DieEffect;

    private GameObject m_Caster;

    private GloblinAttackData m_TypedPowerData;

    /// <summary>
    /// With null data the default spawn range of 3 and height of 4 are used.
    /// </summary>
    public void Init(GloblinAttackData aTypedPowerData, GameObject aCaster)
    {
        if (aTypedPowerData != null)
        {
            m_TypedPowerData = aTypedPowerData;

            m_LaunchEffect = m_TypedPowerData.m_LaunchEffect;
            m_SpawnEffect = m_TypedPowerData.m_SpawnEffect;
            m_DieEffect = m_TypedPowerData.m_DieEffect;

            m_SpawnRange = m_TypedPowerData.m_SpawnRange;
            m_MaxSpawnHeight = m_TypedPowerData.m_MaxSpawnHeight;
        }
        else
        {
            m_SpawnRange = DEFAULT_SPAWN_RANGE;
            m_MaxSpawnHeight = DEFAULT_MAX_SPAWN_HEIGHT;
        }

        m_Caster = aCaster;

        m_SpawnDone = 0;

        StopCoroutine(PLAY_EFFECT_ID);
        StartCoroutine(PLAY_EFFECT_ID);
    }

    private IEnumerator PlayEffect()
    {
        m_FXCasting.SetActive(true);
        m_FXSpin.SetActive(true);

        yield return new WaitForSeconds(1f);

        int tSpawnCount = 0;

        if (m_TypedPowerData != null)
        {
            // Random.Range with ints excludes the upper bound, so a data count of 3 yields 1, 2 or
            // 3 launches; the result overwrites m_SpawnCount.
            m_SpawnCount = Random.Range(1, m_TypedPowerData.m_SpawnCount + 1);
        }

        while (tSpawnCount < m_SpawnCount)
        {
            GameObject tTrail =
                MonoSingleton<FXManager>.Instance.PlayFX(m_LaunchEffect, m_SpawnPoint.position, Vector3.zero, LAUNCH_FX_LIFETIME, "Power", LAUNCH_FX_FADETIME).gameObject;

            // The trail is disabled while its ally flag is set and enabled again afterwards.
            tTrail.SetActive(false);

            if (m_TypedPowerData != null)
            {
                tTrail.GetComponent<TrajectoryPrediction>().m_IsAlly = true;
            }
            else
            {
                tTrail.GetComponent<TrajectoryPrediction>().m_IsAlly = false;
            }

            tTrail.SetActive(true);
            tTrail.transform.position = m_SpawnPoint.position;

            Vector2 tRandomPos = Random.insideUnitCircle * m_SpawnRange;

            // The landing point is a random spot within m_SpawnRange of the spawn point, flattened
            // to ground height 0.
            Vector3 tPos = m_SpawnPoint.position + new Vector3(tRandomPos.x, 0.0f, tRandomPos.y);
            tPos.y = 0;

            tTrail.GetComponent<Rigidbody>().velocity = tTrail.GetComponent<TrajectoryPrediction>().
                BallisticVel(tPos, m_SpawnPoint.position, m_MaxSpawnHeight);

            tTrail.GetComponent<GloblinAttackEnemyLauncher>().OnEnemySpawn += OnEnemySpawn;

            tSpawnCount++;
            if (m_TypedPowerData != null)
            {
                yield return new WaitForSeconds(m_TypedPowerData.m_SpawnRate);
            }
            else
            {
                yield return new WaitForSeconds(1f);
            }
        }

        // After the last launch the coroutine waits the launch FX lifetime, then checks each frame
        // until every launched globlin has spawned its enemy.
        yield return new WaitForSeconds(LAUNCH_FX_LIFETIME);

        while (m_SpawnDone < m_SpawnCount)
        {
            yield return null;
        }
        if (m_TypedPowerData == null)
        {
            Destroy(gameObject);
        }
    }

    private void OnEnemySpawn(GloblinAttackEnemyLauncher aAttackEnemyLauncher, Vector3 aPos)
    {
        if (aAttackEnemyLauncher != null)
        {
            // Unsubscribing right away means a launcher triggers this handler at most once per
            // subscription.
            aAttackEnemyLauncher.OnEnemySpawn -= OnEnemySpawn;
        }

        // Create enemies
        StartCoroutine("SpawnEnemy", aPos);
    }

    private IEnumerator SpawnEnemy(Vector3 aPos)
    {
        GameObject tSpawnEffect = MonoSingleton<FXManager>.Instance.PlayFX(m_SpawnEffect, aPos, Vector3.zero, SPAWN_FX_LIFETIME, "Power", SPAWN_FX_FADETIME).gameObject;

        MonoSingleton<AudioManager>.Instance.PlaySound("Goblin_Spawning_SFX", tSpawnEffect.transform.position);

        yield return new WaitForSeconds(1f);

        EnemyController tEnemy;

        if (m_TypedPowerData == null)
        {
            tEnemy = MonoSingleton<EnemySpawnManager>.Instance.CreateEnemy(GetComponent<RandomEnemySpawner>().GetEnemyType(), aPos, null, false, true, false, false);
        }
        else
        {
            tEnemy = MonoSingleton<EnemySpawnManager>.Instance.CreateEnemy(EEnemy.GOBLIN, aPos, null, true, true, false, false);
            // The level is the caster's level plus the upgrade, truncated to int; SetEnemyState
            // then reads this level's progression row.
            tEnemy.Stats.Level = m_Caster.GetComponent<KnightController>().Stats.Level + (int)m_TypedPowerData.m_LevelUpgraded;
            SetEnemyState(tEnemy);
            tEnemy.SetTarget(CombatEnemyUtil.GetRandomEnemy(null));
        }

        yield return new WaitForSeconds(APPLY_EFFECT_DELAY);

        if (m_TypedPowerData != null)
        {
            SummonedAllyEffect allyEffect = tEnemy.AddStatusEffect<SummonedAllyEffect>();

            if (allyEffect != null)
            {
                SummonedAllyEffectData Data = new SummonedAllyEffectData();
                Data.m_GlowEffect = m_TypedPowerData.m_GlowEffect;
                Data.m_DeathFX = m_DieEffect;
                // Lifetime is the RED-colored duration less the 3.5 s spawn delay and 1 s per
                // earlier spawn; if GetDuration gives 20, the first ally lasts 16.5 s and the
                // second 15.5 s.
                Data.m_Duration = PowerUtil.GetDuration(m_TypedPowerData.Duration, EPowerColor.RED) - SPAWN_DELAY - SPAWNER_DELAY * m_SpawnDone;
                Data.m_Caster = m_Caster;
                Data.m_StatusClass = typeof(SummonedAllyEffect);

                allyEffect.Init(Data);
            }
        }
        // Incremented last, after the ally effect is set, so PlayEffect only finishes once the
        // enemy is configured.
        m_SpawnDone++;
    }

    private void SetEnemyState(EnemyController aEnemy)
    {
        EnemyProgressionTable l_Table = aEnemy.GetEnemyData().ProgressionTable;
        EnemyLevelProgression l_CurrentLevelInfo = l_Table[aEnemy.Stats.Level];
        // Stats come from the progression row scaled by a percent and truncated; with HP 200 and a
        // factor of 1.5, MaxHP becomes 300.
        aEnemy.Stats.MaxHP = (int)(l_CurrentLevelInfo.HP * m_TypedPowerData.m_PercentStatsUpgraded);
        aEnemy.Stats.AttackPower = (int)(l_CurrentLevelInfo.Damage * m_TypedPowerData.m_PercentStatsUpgraded);
        // Defense follows the caster's defense rather than the table.
        aEnemy.Stats.Defense = (int)(m_Caster.GetComponent<KnightController>().Stats.Defense * m_TypedPowerData.m_PercentDefenseUpgraded);
        aEnemy.ChangeGlobalSpeed(m_TypedPowerData.m_PercentSpeedUpgraded);
        aEnemy.mDamage = aEnemy.Stats.AttackPower;

        // HP is filled to the new maximum after the stats change.
        aEnemy.HP = aEnemy.Stats.MaxHP;
    }
}

/*
 * Rains several fists down, each landing on a random enemy or a random nearby point, to deal
 * direct and shockwave damage. FistSmashPower spawns FistCount fists half a second apart and
 * reports the power done after the last one. Each FistSmashFist faces a random angle, shakes the
 * camera after 0.17 seconds and samples two zones. Enemies in the hit zone take strong direct
 * damage. Enemies in the shockwave zone but not the hit zone are knocked into the air, take medium
 * damage and are knocked back. The fist returns itself to the pool 3 seconds after its hit zone is
 * resolved.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;

public class FistSmashData : PowerData
{
    public int m_DirectFlatBaseDamage = 10;
    public float DirectAttackPowerPercent = 30.0f;
    public int m_ShockWaveFlatBaseDamage = 10;
    public float ShockwaveAttackPowerPercent = 10.0f;
    /// <summary>
    /// Number of fists spawned; with the default of 6 and the 0.5 second spacing, the power lasts
    /// about 3 seconds.
    /// </summary>
    public int FistCount = 6;
}

public class FistSmashFist : MonoBehaviour
{
    public CollisionSampler m_HitSampler;
    public CollisionSampler m_ShockwaveSampler;

    private int mDirectDamage;
    private int mShockwaveDamage;
    private List<GameObject> mHitSample;
    private List<GameObject> mShockwaveSample;

    public void Init(int aDirectDamage, int aShockwaveDamage)
    {
        transform.rotation = Quaternion.Euler(0, Random.Range(0.0f, 360.0f), 0);
        mDirectDamage = aDirectDamage;
        mShockwaveDamage = aShockwaveDamage;
        StartCoroutine(Smash());
    }

    IEnumerator Smash()
    {
        // The delay lets the fist land before damage and the camera shake happen.
        yield return new WaitForSeconds(0.17f);

        // Shake Camera.
        Camera.main.transform.parent.GetComponent<CombatCamera>().AddCameraShake(new CamShake(0.4f, 90.0f, 0.97f));

        // Direct hits and the shockwave are resolved through separate samplings of the hit zone.
        GetEnemiesInHitZone(OnHitZoneSampled);
        GetEnemiesInShockwave(OnShockwaveSampled);
    }

    /// <summary>
    /// Started once the hit zone is resolved, so the fist stays visible for 3 seconds afterwards.
    /// </summary>
    IEnumerator RemoveFist()
    {
        yield return new WaitForSeconds(3.0f);
        MonoSingleton<FXManager>.Instance.AddToPool(gameObject, "Power");
    }

    void OnHitZoneSampled(List<GameObject> aHit)
    {
        for (int i = 0; i < aHit.Count; i++)
        {
            CharacterController enemyController = aHit[i].GetComponent<CharacterController>();
            if (enemyController != null)
            {
                // The hit carries no hitter, only damage and the yellow colour.
                HitData hitData = new HitData(mDirectDamage, null, EPowerColor.YELLOW);
                hitData.HitStrength = EHitStrength.STRONG;
                enemyController.ReceiveHit(hitData);
            }
        }
        StartCoroutine(RemoveFist());
    }

    void OnShockwaveAndHitSampled(List<GameObject> aHit)
    {
        for (int i = 0; i < aHit.Count; i++)
        {
            EnemyController enemyController = aHit[i].GetComponent<EnemyController>();
            if (enemyController != null)
            {
                enemyController.GetCrowdControlled(new CrowdControlledInfo("FistSmash", typeof(KnockedInAirBehavior), ECrowdControlPriority.KNOCKED_IN_AIR));
                HitData hitData = new HitData(mShockwaveDamage, null, EPowerColor.YELLOW);
                hitData.HitStrength = EHitStrength.MEDIUM;
                enemyController.ReceiveHit(hitData);
                Vector3 outDir = enemyController.transform.position - transform.position;
                outDir.Normalize();
                // The y component is set after normalising, which adds lift. An enemy exactly
                // above or below the fist gets a zero horizontal part and is knocked straight up.
                outDir.y = 0.5f;
                enemyController.KnockBack(outDir, Random.Range(6.0f, 10.0f));
            }
        }
    }

    public void GetEnemiesInHitZone(System.Action<List<GameObject>> aCallback)
    {
        m_HitSampler.SampleCollisions(aCallback, LayerMaskConstants.ENEMY);
    }

    /// <summary>
    /// Clears both stored samples, then samples the hit zone into OnHitSampled and the shockwave
    /// zone into the callback. Whichever result arrives second triggers ReturnShockwaveList, so the
    /// order of the two callbacks does not matter.
    /// </summary>
    public void GetEnemiesInShockwave(System.Action<List<GameObject>> aCallback)
    {
        mHitSample = null;
        mShockwaveSample = null;
        m_HitSampler.SampleCollisions(OnHitSampled, LayerMaskConstants.ENEMY);
        m_ShockwaveSampler.SampleCollisions(aCallback, LayerMaskConstants.ENEMY);
    }

    void OnHitSampled(List<GameObject> aList)
    {
        mHitSample = aList;
        if (mShockwaveSample != null)
            ReturnShockwaveList();
    }

    void OnShockwaveSampled(List<GameObject> aList)
    {
        mShockwaveSample = aList;
        if (mHitSample != null)
            ReturnShockwaveList();
    }

    /// <summary>
    /// Keeps only shockwave enemies absent from the hit zone, so no enemy gets both the direct hit
    /// and the shockwave.
    /// </summary>
    void ReturnShockwaveList()
    {
        List<GameObject> _FilteredList = new List<GameObject>();
        for (int i = 0; i < mShockwaveSample.Count; i++)
        {
            if(mHitSample.IndexOf(mShockwaveSample[i]) == -1)
            {
                _FilteredList.Add(mShockwaveSample[i]);
            }
        }
        OnShockwaveAndHitSampled(_FilteredList);
    }
}

public class FistSmashPower : Power
{
    private FistSmashData mData;

    public override void Cast()
    {
        mData = PowerUtil.GetPowerData(EPower.FIST_SMASH) as FistSmashData;
        SetPowerData(mData);
        mCaster.CastPower(EPower.FIST_SMASH, UnleashPower);
    }

    public override void UnleashPower()
    {
        MonoSingleton<AudioManager>.Instance.PlaySound("Power_FistSmash");
        StartCoroutine(SpawnFists());
    }

    IEnumerator SpawnFists()
    {
        for (int i = 0; i < mData.FistCount; i++)
        {
            GameObject fist = MonoSingleton<FXManager>.Instance.PlayFX(EFX.FIST, transform.position, Vector3.forward).gameObject;
            FistSmashFist fistScript = fist.GetComponent<FistSmashFist>();

            // Fallback landing point within 10 units of the power, flattened to the ground; it is
            // used only when no enemy is found.
            Vector3 fistPos = transform.position + Random.insideUnitSphere * 10.0f;
            fistPos.y = 0;
            
            CharacterController enemy = CombatEnemyUtil.GetRandomEnemy();
            if(enemy != null)
            {
                fistPos = enemy.transform.position;
                fistPos.y = 0;
            }
            
            fistScript.transform.position = fistPos;
            fistScript.Init(GetDamage(mData.m_DirectFlatBaseDamage, mData.DirectAttackPowerPercent), GetDamage(mData.m_ShockWaveFlatBaseDamage, mData.ShockwaveAttackPowerPercent));
            // Waits half a second between fists; the wait also follows the last fist before
            // OnPowerDone runs.
            yield return new WaitForSeconds(0.5f);
        }
        OnPowerDone();
    }
}

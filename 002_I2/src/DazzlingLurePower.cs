/*
 * Defines and runs a lure power that places a hit zone ahead of the caster, taunts every living
 * enemy toward it, then bites whoever is in range. UnleashPower resets the list of taunted
 * enemies, spawns the zone and starts SearchTarget. SearchTarget taunts enemies at once, then
 * again every m_SearchInterval until the search time runs out, and then triggers the zone's
 * attack. The zone calls back through OnCollisionDetected, which hits enemies, and through
 * OnDisapearSplash, which plays the closing splash. Each handler unsubscribes itself after one
 * call. On cancel, everything stops and the zone is pooled at once. Otherwise the zone disappears,
 * and WaitUntilDone pools it after the fade wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FrimaEngine;

public class DazzlingLureData : PowerData
{
    public RData m_ActivateFx;
    public RData m_TauntFx;
    public RData m_SplashFx;

    public int m_FlatDamage = 100;
    public float m_RatioDamage = 8.75f;

    public float m_TauntDuration = 5f;
    public float m_TauntDurationOffset = 1f;
    public float m_TauntDistanceNeeded = 2f;
    
    public float m_SpawningDistance = 4f;
    public float m_RaycastDistance = 10f;
    public float m_SpawnInDelay = 0.5f;
    public float m_SpawnOutDelay = 0.5f;
    public float m_SearchInterval = 0.2f;
    public float m_DetectInterval = 0.25f;
    public float m_HitDistanceNeeded = 2.5f;
    public float m_WaitingBeforeSplash = 0.75f;
    public float m_SplashFxDuration = 2f;
    public float m_AttackDisappearWaitingTime = 1f;

    public string m_HitzoneAppearSfxLinkage = "DazzlingLure_Appear_SFX";
    public string m_HitzoneHitSfxLinkage = "DazzlingLure_Attack_SFX";
    public string m_HitzonePulseSfxLinkage = "DazzlingLure_Pulse_SFX";
}

public class DazzlingLurePower : Power
{
    private const string TAUNT_ID = "Taunt";

    /// <summary>
    /// These strings must match the coroutine method names used with StartCoroutine and
    /// StopCoroutine.
    /// </summary>
    private const string SEARCH_TARGET = "SearchTarget";
    private const string WAIT_UNTIL_DONE = "WaitUntilDone";

    private DazzlingLureData mTypedPowerData;

    private DazzlingLureHitzone m_Hitzone;

    private KnightClone m_Target;
    private AudioSource m_PulseFx;

    /// <summary>
    /// Enemies already taunted during this cast, so that repeated SetTarget calls taunt only
    /// newcomers.
    /// </summary>
    private List<CharacterController> m_EnemyList;

    public override void Cast()
    {
        mTypedPowerData = PowerUtil.GetPowerData(EPower.DAZZLING_LURE) as DazzlingLureData;
        SetPowerData(mTypedPowerData);
        mCaster.CastPower(mTypedPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        // A fresh list per unleash, so enemies taunted in an earlier cast can be taunted again.
        m_EnemyList = new List<CharacterController>();

        SpawnHitZone();

        StopCoroutine(SEARCH_TARGET);
        StartCoroutine(SEARCH_TARGET);
    }

    private IEnumerator SearchTarget()
    {
        float intervalTime = 0f;
        float searchTime = 0f;

        float tauntDuration = PowerUtil.GetDuration(mTypedPowerData.m_TauntDuration, mTypedPowerData.PowerColor);
        // The search ends m_TauntDurationOffset seconds before the taunt. If GetDuration returns 5
        // unchanged, the search lasts 4 s.
        float searchDuration = tauntDuration - mTypedPowerData.m_TauntDurationOffset;
        
        Vector3 hitzoneBodyPos = m_Hitzone.m_Body.transform.position;

        m_PulseFx = FrimaEngine.MonoSingleton<GameAudioManager>.Instance.Play3DSound(mTypedPowerData.m_HitzonePulseSfxLinkage, hitzoneBodyPos, 1, 500, 1);
        FrimaEngine.MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_TauntFx, hitzoneBodyPos, Vector3.forward, tauntDuration, "Power", searchDuration);

        // Taunts every living enemy right away, for the full search duration.
        SetTarget(searchDuration);

        while (searchTime < searchDuration)
        {
            float deltaTime = Time.deltaTime;

            intervalTime += deltaTime;
            searchTime += deltaTime;

            if (intervalTime >= mTypedPowerData.m_SearchInterval)
            {
                // The counter resets to zero rather than subtracting the interval. With 0.2 s
                // intervals and 0.15 s frames, searches happen at 0.3 s and 0.6 s.
                intervalTime = 0f;

                // Enemies found later are taunted only for the remaining search time, clamped at
                // zero. At 1.5 s into a 4 s search, that is 2.5 s.
                float setTargetDuration = searchDuration - searchTime;
                setTargetDuration = setTargetDuration >= 0f ? setTargetDuration : 0f;

                SetTarget(setTargetDuration);
            }

            yield return 0;
        }

        // The bite starts only once the search time is used up.
        m_Hitzone.PlayAttackAnim();

        if (m_PulseFx != null)
        {
            // Only the pulse sound is stopped here. The zone and its remaining callbacks live on
            // until ManagePowerDone.
            m_PulseFx.Stop();
        }
    }

    private void SpawnHitZone()
    {
        m_Hitzone = FrimaEngine.MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_ActivateFx, 0, "Power").gameObject.GetComponent<DazzlingLureHitzone>();

        Vector3 spawnFrom = mCaster.transform.position;
        // Clamps the point m_SpawningDistance ahead of the caster so that the zone's collider fits
        // inside the arena.
        Vector3 spawnPos = FrimaEngine.MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(m_Hitzone.GetComponent<Collider>(), mCaster.transform.position + mCaster.transform.forward * mTypedPowerData.m_SpawningDistance);

        // Casts straight down from one unit above the spawn point, against the ground layer only,
        // within m_RaycastDistance.
        Ray ray = new Ray(spawnPos + Vector3.up, -Vector3.up);
        RaycastHit hit;

        Physics.Raycast(ray, out hit, mTypedPowerData.m_RaycastDistance, (int)LayerMaskConstants.GROUND);

        // Both the body and the root are placed 0.1 above the ground point the ray hit.
        spawnPos.y = hit.point.y + 0.1f;
        spawnFrom.y = hit.point.y + 0.1f;

        // Handlers are attached before Spawn, while the zone's timers only start later from
        // PlayAttackAnim and Disappear.
        m_Hitzone.OnCollisionDetected += OnCollisionDetected;
        m_Hitzone.OnDisapearSplash += OnDisapearSplash;

        m_Hitzone.Spawn(spawnPos, spawnFrom, mTypedPowerData);

        FrimaEngine.MonoSingleton<GameAudioManager>.Instance.Play3DSound(mTypedPowerData.m_HitzoneAppearSfxLinkage, m_Hitzone.m_Body.transform.position, 1, 500, 1);
    }

    private void OnCollisionDetected(List<CharacterController> a_CharacterList)
    {
        // Unsubscribes at once, so a reused or restarted zone cannot hit the same enemies twice
        // through this cast.
        m_Hitzone.OnCollisionDetected -= OnCollisionDetected;

        Vector3 positionFx = m_Hitzone.m_Body.transform.position;

        FrimaEngine.MonoSingleton<GameAudioManager>.Instance.Play3DSound(mTypedPowerData.m_HitzoneHitSfxLinkage, positionFx, 1, 500, 1);
        FrimaEngine.MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_SplashFx, positionFx, Vector3.forward, mTypedPowerData.m_SplashFxDuration, "Power");
        FrimaEngine.MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_SplashFx, positionFx, Vector3.forward, mTypedPowerData.m_SplashFxDuration, "Power");

        // Every enemy in the list takes one hit. An empty list still plays the sound and the
        // splash.
        for (int i = 0, iMax = a_CharacterList.Count; i < iMax; ++i)
        {
            AddHit(a_CharacterList[i]);
        }
    }

    private void OnDisapearSplash()
    {
        m_Hitzone.OnDisapearSplash -= OnDisapearSplash;

        Vector3 positionFx = m_Hitzone.m_Body.transform.position;

        FrimaEngine.MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_SplashFx, positionFx, Vector3.forward, mTypedPowerData.m_SplashFxDuration, "Power");
        FrimaEngine.MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_SplashFx, positionFx, Vector3.forward, mTypedPowerData.m_SplashFxDuration, "Power");
    }
    
    private void AddHit(CharacterController a_CharacterController)
    {
        // Damage comes from the flat value plus the ratio through GetDamage, recomputed for each
        // enemy hit.
        HitData lHitData = new HitData(GetDamage(mTypedPowerData.m_FlatDamage, mTypedPowerData.m_RatioDamage), null, mTypedPowerData.PowerColor);
        a_CharacterController.ReceiveHit(lHitData);
    }

    private void SetTarget(float a_TauntDuration)
    {
        // Only living enemies not yet in m_EnemyList are returned, so no enemy is taunted twice in
        // one cast.
        List<CharacterController> lList = CombatEnemyUtil.GetEnemyAliveListExcept(m_EnemyList);

        for(int j = lList.Count, i = 0; i < j ; i++)
        {
            m_EnemyList.Add(lList[i]);
            // The taunt pulls each enemy toward the body's current position, using
            // m_TauntDistanceNeeded and the given duration.
            lList[i].GetCrowdControlled(new CrowdControlledInfo(TAUNT_ID, typeof(TauntBehaviour), ECrowdControlPriority.BLIND, mTypedPowerData.m_TauntDistanceNeeded, a_TauntDuration, m_Hitzone.m_Body.transform.position));
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.ManagePowerDone(a_IsPowerCanceled);

        if (a_IsPowerCanceled)
        {
            if (m_PulseFx != null)
            {
                m_PulseFx.Stop();
            }

            // Handlers are removed before pooling, so a later reuse of this zone object cannot
            // call back into this power.
            m_Hitzone.OnCollisionDetected -= OnCollisionDetected;
            m_Hitzone.OnDisapearSplash -= OnDisapearSplash;
            FrimaEngine.MonoSingleton<FXManager>.Instance.StopParticleEmitters(m_Hitzone.gameObject);
            FrimaEngine.MonoSingleton<FXManager>.Instance.AddToPool(m_Hitzone.gameObject, "Power");


            StopCoroutine(WAIT_UNTIL_DONE);
            StopCoroutine(SEARCH_TARGET);

            OnPowerDone();
        }
        else
        {
            // A normal end lets the zone play its splash and hide before it goes back to the pool.
            m_Hitzone.Disappear();
            StopCoroutine(WAIT_UNTIL_DONE);
            StartCoroutine(WAIT_UNTIL_DONE);
        }
    }

    private IEnumerator WaitUntilDone()
    {
        float time = 0f;

        // Waits m_WaitingTimeFadeParticules before pooling, so the disappear sequence can play
        // first.
        while (time < mTypedPowerData.m_WaitingTimeFadeParticules)
        {
            time += Time.deltaTime;
            yield return 0;
        }

        FrimaEngine.MonoSingleton<FXManager>.Instance.AddToPool(m_Hitzone.gameObject, "Power");
        OnPowerDone();
    }
}

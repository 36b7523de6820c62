/*
 * Rains eggs around the caster. After unleash, Update advances two timers, and each time the
 * interval timer passes m_IntervalSummon one egg drops at a random point within m_RainRadius. Eggs
 * dropped after Duration plus one interval are flagged as last. When the power ends, OnPowerDone
 * runs at once if cancelled, or after the particle fade time otherwise.
 */
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;
using System.Collections;

public class ChickenPowerPower : Power
{
    ChickenPowerData m_TypedPowerData;

    GameObject m_Aura;

    float m_SpawnInternalTimer;
    float m_SpawnTotalTime;
    bool m_PowerActivated = false;

    public override void Cast()
    {
        m_TypedPowerData = PowerUtil.GetPowerData(EPower.CHICKEN_POWER) as ChickenPowerData;
        SetPowerData(m_TypedPowerData);
        mCaster.CastPower(EPower.CHICKEN_POWER, UnleashPower);
    }

    // Function when activation animation is finised
    public override void UnleashPower()
    {
        base.UnleashPower();

        // Aura
        m_Aura = MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_FXAura, mCaster.transform.position, Vector3.zero, m_TypedPowerData.Duration + m_TypedPowerData.m_WaitingTimeFadeParticules, "Power", m_TypedPowerData.Duration).gameObject;
        m_Aura.transform.SetParent(mCaster.transform);

        // Sfx
        MonoSingleton<GameAudioManager>.Instance.Play3DSound("Activate", mCaster.transform.position, 1, 500f, 1);

        m_PowerActivated = true;

        // Written into the shared data object, which eggs read as the source of their hits.
        m_TypedPowerData.m_Caster = mCaster;
    }

    void Update()
    {
        if (m_PowerActivated)
        {
            m_SpawnInternalTimer += Time.deltaTime;
            m_SpawnTotalTime += Time.deltaTime;
            SpawnManagerUpdate();
        }
    }

    void SpawnManagerUpdate()
    {
        if (m_SpawnInternalTimer > m_TypedPowerData.m_IntervalSummon)
        {
            // Reset to zero rather than reduced, so any overshoot is dropped and the real gaps run
            // slightly long.
            m_SpawnInternalTimer = 0;

            MonoSingleton<GameAudioManager>.Instance.Play3DSound("EggDrop", mCaster.transform.position, 1, 500f, 1);

            // With Duration 10 and interval 0.5, eggs dropped once the total passes 10.5 s are
            // last eggs and spawn drumsticks.
            var lastEgg = m_SpawnTotalTime > ( m_TypedPowerData.Duration + m_TypedPowerData.m_IntervalSummon );
            EggDrop(lastEgg);
        }
    }

    void EggDrop(bool aLastEgg)
    {
        var target = CombatEnemyUtil.GetRandomZoneTarget(mCaster, m_TypedPowerData.m_RainRadius);
        var data = new ChickenPowerEggData();
        data.m_Explosion = m_TypedPowerData.m_FXExplosion;
        data.m_ExplosionRadius = m_TypedPowerData.m_ExplosionRadius;
        // The egg starts above the random ground point, raised to m_EggHeight (10 by default).
        target.y = data.m_EggHeight;

        var egg = (MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_FXEgg, target, Vector3.zero,
            GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, "Power", GetDuration()).gameObject).GetComponent<ChickenPowerEgg>();
        egg.Init(data, m_TypedPowerData);
        egg.m_LastEgg = aLastEgg;

    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.ManagePowerDone(a_IsPowerCanceled);

        StopAllCoroutines();
        // A cancelled power ends at once; otherwise the particles get their fade time first.
        if (a_IsPowerCanceled)
        {
            OnPowerDone();
        }
        else
        {
            StartCoroutine(WaitFadeParticle());
        }
    }

    IEnumerator WaitFadeParticle()
    {
        yield return new WaitForSeconds(m_TypedPowerData.m_WaitingTimeFadeParticules);
        OnPowerDone();
    }
}

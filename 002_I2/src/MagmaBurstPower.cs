/*
 * Casts a ring of magma explosions around the caster that damage and burn nearby enemies. Cast
 * loads the data and hands UnleashPower to the caster. UnleashPower plays the activation sound and
 * FX, then spawns the bursts on a circle with a random starting angle. After m_ExplosionCooldown,
 * ApplyDamage plays the explosion sound and hits enemies near each burst, adding a BurnEffect to
 * each. Dissolve stops the emitters at that same delay. ManagePowerDone returns the explosion and
 * activation FX to the pool and calls OnPowerDone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FrimaEngine;

public class MagmaBurstPower : Power
{
    const string ACTIVATION_SOUND = "Power_MagmaBurst";
    const string EXPLOSION_SOUND = "MagmaBurst_Explosion";

    Vector3 m_NewPulsePosition;
    Vector3 m_CurrentScale;
    MagmaBurstData m_PowerData;
    GameObject m_ExplosionGO;
    GameObject m_ActivationGO;

    /// <summary>
    /// Spawning fills m_NbOfPulses slots, but the dissolve loop reads every slot.
    /// </summary>
    GameObject[] m_ExplosionsGOArray = new GameObject[5];

    public override void Cast()
    {
        m_PowerData = PowerUtil.GetPowerData(EPower.MAGMA_BURST) as MagmaBurstData;
        SetPowerData(m_PowerData);

        mCaster.CastPower(EPower.MAGMA_BURST, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        MonoSingleton<GameAudioManager>.Instance.Play2DSound(ACTIVATION_SOUND, 1.0f);
        m_ActivationGO = MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_ActivationFX, mCaster.transform.position, Vector3.zero, 0, PowerUtil.c_PowerPoolName).gameObject;

        SpawnAllBursts();
    }

    /// <summary>
    /// Does nothing until SpawnAllBursts has filled the first slot.
    /// </summary>
    void Update()
    {
        float dt = Time.deltaTime;

        if (m_ExplosionsGOArray[0] != null)
        {
            if (m_CurrentScale.x < 1)
            {
                for (int i = 0; i < m_PowerData.m_NbOfPulses; i++)
                {
                    m_CurrentScale = m_ExplosionsGOArray[i].transform.localScale;
                    m_CurrentScale.x += dt;
                    m_CurrentScale.y += dt;
                    m_CurrentScale.z += dt;
                }
            }
        }
    }

    /// <summary>
    /// m_NbOfPulses may be at most 5, the array's fixed length. With 5 pulses the bursts are 2π/5 ≈
    /// 1.257 rad (72°) apart, at m_CircleRadius (8 by default) from the caster.
    /// </summary>
    private void SpawnAllBursts()
    {
        float partOfTheCircle = Mathf.PI * 2 / m_PowerData.m_NbOfPulses;
        float rand = Random.Range(0, (float)System.Math.PI * 2);

        for (int i = 0; i < m_PowerData.m_NbOfPulses; i++)
        {
            m_NewPulsePosition = new Vector3(Mathf.Cos(partOfTheCircle * i + rand), 0, Mathf.Sin(partOfTheCircle * i + rand));
            m_NewPulsePosition *= m_PowerData.m_CircleRadius;
            m_NewPulsePosition += mCaster.transform.position;

            MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_GroundPulseFX, m_NewPulsePosition, Vector3.zero, 3.0f, PowerUtil.c_PowerPoolName);
            m_ExplosionsGOArray[i] = MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_ExplosionFX, m_NewPulsePosition, Vector3.zero, 0, PowerUtil.c_PowerPoolName).gameObject;
            
            // A Dissolve is started once per burst. All of them fire together after the cooldown,
            // and each one stops the emitters of every slot.
            StartCoroutine(Dissolve());
        }
        StartCoroutine(ApplyDamage());
    }

    /// <summary>
    /// The explosion sound and the damage both land after one full cooldown wait (3 s by default).
    /// </summary>
    private IEnumerator ApplyDamage()
    {
        yield return new WaitForSeconds(m_PowerData.m_ExplosionCooldown);
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(EXPLOSION_SOUND, mCaster.transform);

        for (int i = 0; i < m_PowerData.m_NbOfPulses; i++)
        {
            // An enemy inside the range of two bursts is hit and burned once for each of them.
            List<CharacterController> enemiesToHit = CombatEnemyUtil.GetEnemiesInRange(m_ExplosionsGOArray[i].transform.position, m_PowerData.m_ExplosionDiameter);
            
            foreach(CharacterController enemy in enemiesToHit)
            {
                HitData hitData = new HitData(GetDamage(m_PowerData.m_FlatDamageExplosion, m_PowerData.m_ExplosionAttackPercent), mCaster, m_PowerData.PowerColor);
                enemy.ReceiveHit(hitData);
                ApplyBurn(enemy);
            }
        }
    }

    private IEnumerator Dissolve()
    {
        yield return new WaitForSeconds(m_PowerData.m_ExplosionCooldown);

        for (int i = 0; i < m_ExplosionsGOArray.Length; i++)
        {
            MonoSingleton<FXManager>.Instance.StopParticleEmitters(m_ExplosionsGOArray[i]);
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.ManagePowerDone(a_IsPowerCanceled);

        // Only the slots filled by SpawnAllBursts are returned to the pool.
        for(int i = 0; i < m_PowerData.m_NbOfPulses; i++)
        {
            MonoSingleton<FXManager>.Instance.AddToPool(m_ExplosionsGOArray[i]);
        }
        MonoSingleton<FXManager>.Instance.AddToPool(m_ActivationGO);

        OnPowerDone();
    }

    /// <summary>
    /// Each burn ticks every m_TickFrequency seconds (1 s by default) for GetDuration. Its per-tick
    /// damage comes from GetDamage with the flat 25 and 1% defaults. No burn is set up when
    /// AddStatusEffect returns null.
    /// </summary>
    private void ApplyBurn(CharacterController aEnemy)
    {
        BurnEffect burnEffect = aEnemy.AddStatusEffect<BurnEffect>();

        if (burnEffect != null)
        {
            BurnStatusData burnEffectData = new BurnStatusData();

            burnEffectData.DamagePerHit = GetDamage(m_PowerData.m_FlatDamageBurn, m_PowerData.m_BurnAttackPercent);
            burnEffectData.HitFrequency = m_PowerData.m_TickFrequency;
            burnEffectData.m_Caster = mCaster.gameObject;
            // The burn colour is fixed to red rather than taken from the power's colour.
            burnEffectData.m_DamageColor = EPowerColor.RED;
            burnEffectData.m_Duration = GetDuration();
            burnEffectData.m_StatusClass = typeof(BurnEffect);

            burnEffect.Init(burnEffectData);
        }
    }
}

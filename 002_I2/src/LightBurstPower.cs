/*
 * Casts a ring of light explosions around the caster. Cast loads the data, sizes the explosion
 * array to the pulse count and hands UnleashPower to the caster. UnleashPower plays the activation
 * sound and FX, then spawns the bursts on a circle with a random starting angle. Two coroutines
 * share the explosion array. ApplyDamage hits and blinds enemies near each explosion after
 * m_ExplosionCooldown, and Dissolve stops their emitters at the same moment. ManagePowerDone
 * returns the explosion and activation FX to the pool and calls OnPowerDone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FrimaEngine;

public class LightBurstPower : Power
{
    const float SOUND_TIMING = 1.0f;

    Vector3 m_NewPulsePosition;
    Vector3 m_CurrentScale;
    LightBurstData m_PowerData;
    GameObject m_ExplosionGO;
    GameObject m_ActivationGO;

    GameObject[] m_ExplosionsGOArray = new GameObject[5];

    public override void Cast()
    {
        m_PowerData = PowerUtil.GetPowerData(EPower.LIGHT_BURST) as LightBurstData;
        SetPowerData(m_PowerData);
        // This replaces the initial five-slot array, so every loop over Length matches the number
        // of bursts spawned.
        m_ExplosionsGOArray = new GameObject[m_PowerData.m_NbOfPulses];

        // UnleashPower is handed to the caster as the callback for this power.
        mCaster.CastPower(EPower.LIGHT_BURST, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_PowerData.m_ActivationSound, 1.0f);
        m_ActivationGO = MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_ActivationFX, mCaster.transform.position, Vector3.zero, 0,  PowerUtil.c_PowerPoolName).gameObject;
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
                for (int i = 0; i < m_ExplosionsGOArray.Length; i++)
                {
                    m_CurrentScale = m_ExplosionsGOArray[i].transform.localScale;
                    m_CurrentScale.x += dt;
                    m_CurrentScale.y += dt;
                    m_CurrentScale.z += dt;
                }
            }
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.ManagePowerDone(a_IsPowerCanceled);

        for (int i = 0; i < m_PowerData.m_NbOfPulses; i++)
        {
            MonoSingleton<FXManager>.Instance.AddToPool(m_ExplosionsGOArray[i]);
        }
        MonoSingleton<FXManager>.Instance.AddToPool(m_ActivationGO);

        OnPowerDone();
    }

    private void SpawnAllBursts()
    {
        // The bursts are evenly spaced: 5 pulses give 2π/5 ≈ 1.257 rad (72°) between neighbours.
        // The random offset rotates the whole ring on each cast.
        float partOfTheCircle = Mathf.PI * 2 / m_PowerData.m_NbOfPulses;
        float rand = Random.Range(0, (float)System.Math.PI * 2);

        for (int i = 0; i < m_PowerData.m_NbOfPulses; i++)
        {
            // This is a unit direction on the XZ plane. With rand 0 and i 0 it is (1,0,0), which
            // times m_CircleRadius 8 puts the burst 8 units along X from the caster.
            m_NewPulsePosition = new Vector3(Mathf.Cos(partOfTheCircle * i + rand), 0, Mathf.Sin(partOfTheCircle * i + rand));
            m_NewPulsePosition *= m_PowerData.m_CircleRadius;
            m_NewPulsePosition += mCaster.transform.position;

            // The ground pulse is not stored. Only the explosion objects are kept for damage,
            // dissolving and pooling.
            MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_GroundPulseFX, m_NewPulsePosition, Vector3.zero, 3.0f,  PowerUtil.c_PowerPoolName);
            m_ExplosionsGOArray[i] = MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_ExplosionFX, m_NewPulsePosition, Vector3.zero, 0, PowerUtil.c_PowerPoolName).gameObject;
        }
        StartCoroutine(Dissolve());
        StartCoroutine(ApplyDamage());
    }

    /// <summary>
    /// Waiting 1 s and then m_ExplosionCooldown - 1 s puts the damage at the full cooldown (3 s by
    /// default), the same moment Dissolve stops the emitters.
    /// </summary>
    private IEnumerator ApplyDamage()
    {
        yield return new WaitForSeconds(1.0f);
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_PowerData.m_ExplosionSound, mCaster.transform);
        yield return new WaitForSeconds(m_PowerData.m_ExplosionCooldown - 1.0f);

        for (int i = 0; i < m_ExplosionsGOArray.Length; i++)
        {
            // An enemy inside the range of two explosions is hit and blinded once for each of
            // them.
            List<CharacterController> enemiesToHit = CombatEnemyUtil.GetEnemiesInRange(m_ExplosionsGOArray[i].transform.position, m_PowerData.m_ExplosionDiameter);

            foreach(CharacterController enemy in enemiesToHit)
            {
                HitData hitData = new HitData(GetDamage(m_PowerData.m_FlatDamageExplosion, m_PowerData.m_ExplosionAttackPercent), mCaster, m_PowerData.PowerColor);
                enemy.ReceiveHit(hitData);
                ApplyBlind(enemy);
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

    private void ApplyBlind(CharacterController aEnemy)
    {
        // Blind is skipped for enemies that are already crowd-controlled or dead, so blinds never
        // stack or replace another control.
        if(!aEnemy.IsCrowdControlled() && !aEnemy.IsDead())
        {
            aEnemy.GetCrowdControlled(new CrowdControlledInfo("Confused", typeof(ConfusedBehaviour), ECrowdControlPriority.BLIND, new object[]{GetEffect(m_PowerData.m_BlindDuration), EFX.BLIND_ICON }));
        }
    }
}

/*
 * Power that gives every targetable enemy a received-damage modifier for the power's duration.
 * UnleashPower plays the activation sound on the caster and starts a linear fade of it. It spawns
 * the activation FX parented to the caster and a moth FX with a fixed 4-second lifetime. It then
 * takes the enemy list and adds a ReceivedDamageModifierEffect to each enemy. ManagePowerDone
 * stops the fade and the sound, then finishes at once on cancel or waits the particle fade time
 * first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class MothSwarmData : PowerData
{
    public float m_VulnerabilityPercent = 0.4f;
    public string m_ActivationSound = "Power_MothSwarm";
    public float m_LoopingSfxTimeBuffer = 1f;
    public FrimaEngine.RData m_VulnerabilityFX;
    public FrimaEngine.RData m_MothFX;
    public FrimaEngine.RData m_ActivationFX;
}

public class MothSwarmPower : Power
{
    private const string WAIT_UNTIL_DONE = "WaitUntilDone";
    private const string FADE_ACTIVATE_SOUND = "FadeActivateSound";
    private const float MOTHFX_LIFETIME = 4f;

    private MothSwarmData m_PowerData;

    private List<CharacterController> m_EnemiesOnScren;

    private AudioSource m_AudioSource;

    public override void Cast()
    {
        m_PowerData = PowerUtil.GetPowerData(EPower.MOTH_SWARM) as MothSwarmData;
        SetPowerData(m_PowerData);

        mCaster.CastPower(EPower.MOTH_SWARM, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        m_AudioSource = GameAudioManager.Instance.Play3DSoundWithParent(m_PowerData.m_ActivationSound, mCaster.transform);
        // The fade is stopped and started by name so a repeated unleash restarts the single fade
        // instead of running two. StopCoroutine with a string only affects coroutines started with
        // a string.
        StopCoroutine(FADE_ACTIVATE_SOUND);
        StartCoroutine(FADE_ACTIVATE_SOUND);

        FXManager.Instance.PlayFX(m_PowerData.m_ActivationFX, mCaster.transform.position, Vector3.zero, GetDuration() + m_PowerData.m_WaitingTimeFadeParticules, "Power", GetDuration() - 1f).transform.parent = mCaster.transform;

        FXManager.Instance.PlayFX(m_PowerData.m_MothFX, mCaster.transform.position, Vector3.zero, MOTHFX_LIFETIME + m_PowerData.m_WaitingTimeFadeParticules, "Power", MOTHFX_LIFETIME);

        GetEnemiesOnScreen();
        ApplyEffect();
    }

    private IEnumerator FadeActivateSound()
    {
        float time = 0;
        // Volume falls linearly from 1 to 0 over the duration minus m_LoopingSfxTimeBuffer. With a
        // duration of 8 s and the default 1 s buffer, volume is 0.5 at 3.5 s and 0 at 7 s, after
        // which the source is stopped.
        float timeNeeded = GetDuration() - m_PowerData.m_LoopingSfxTimeBuffer;
        float ratio = 0f;
        m_AudioSource.volume = 1f;

        while( ratio <= 1 )
        {
            time += Time.deltaTime;
            ratio = time/timeNeeded;
            m_AudioSource.volume = 1-( ratio <= 1f ? ratio : 1f);
            yield return 0;
        }
        m_AudioSource.volume = 0;
        m_AudioSource.Stop();
    }

    private void GetEnemiesOnScreen()
    {
        m_EnemiesOnScren = CombatEnemyUtil.GetTargetableEnemyList();
    }

    private void ApplyEffect()
    {
        for (int _EnemyIndex = 0; _EnemyIndex < m_EnemiesOnScren.Count; _EnemyIndex++)
        {
            CharacterController _Character = m_EnemiesOnScren[_EnemyIndex] as CharacterController;
            ReceivedDamageModifierEffect _Effect = _Character.AddStatusEffect<ReceivedDamageModifierEffect>();

            if (_Effect != null)
            {
                ReceivedDamageModifierEffectData _Data = new ReceivedDamageModifierEffectData();
                _Data.m_Duration = GetDuration();
                _Data.VulnerabilityFX = m_PowerData.m_VulnerabilityFX;
                _Data.PoolName = "Power";
                _Data.DamageReduction = GetEffect(m_PowerData.m_VulnerabilityPercent);
                _Data.m_StatusClass = typeof(ReceivedDamageModifierEffect);

                _Effect.Init(_Data);
            }
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.ManagePowerDone(a_IsPowerCanceled);
        StopCoroutine(FADE_ACTIVATE_SOUND);
        // On cancel the source is null-checked before it is stopped, and OnPowerDone is called at
        // once. On a normal end the sound stops and WaitUntilDone delays OnPowerDone by
        // m_WaitingTimeFadeParticules.
        if (a_IsPowerCanceled)
        {
            StopCoroutine(WAIT_UNTIL_DONE);
            if (m_AudioSource != null)
                m_AudioSource.Stop();
            OnPowerDone();
        }
        else
        {
            m_AudioSource.Stop();
            StopCoroutine(WAIT_UNTIL_DONE);
            StartCoroutine(WAIT_UNTIL_DONE);
        }
    }

    private IEnumerator WaitUntilDone()
    {
        float time = 0;
        while(time <  m_PowerData.m_WaitingTimeFadeParticules)
        {
            time += Time.deltaTime;
            yield return 0;
        }
        OnPowerDone();
    }
}

/*
 * EndOfTimeData holds the hourglass effect and the recharge multiplier. EndOfTimePower uses them
 * to give the caster a timed recharge bonus, shown by an hourglass aura and two sounds.
 * UnleashPower plays the activation sound, schedules the looping aura sound one second later,
 * attaches the hourglass effect and applies the status effect for the power's duration. When the
 * power ends, a cancel stops the aura sound at once, while a normal end fades it out in a
 * coroutine before calling OnPowerDone.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;

public class EndOfTimeData : PowerData
{
    public RData m_HourGlassFX;
    /// <summary>
    /// Passed through GetEffect before it becomes the recharge modifier.
    /// </summary>
    public int m_RechargeMultiplier = 3;
}


public class EndOfTimePower : Power
{
    private const string ACTIVATION_SOUND = "EndOfTime_Activate";
    private const string AURA_SOUND = "EndOfTime_SFX";

    private EndOfTimeData m_PowerData;
    /// <summary>
    /// Aura sound source, assigned one second after unleash; it stays null if the power ends before
    /// then.
    /// </summary>
    private AudioSource m_AudioSource;

    public override void Cast()
    {
        m_PowerData = PowerUtil.GetPowerData(EPower.END_OF_TIME) as EndOfTimeData;
        SetPowerData(m_PowerData);
        mCaster.CastPower(EPower.END_OF_TIME, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(ACTIVATION_SOUND, mCaster.transform);
        StartCoroutine(WaitAndPlayAuraSound());
        // The effect lives for the duration plus the particle fade time, and the next line parents
        // it to the caster so it follows them.
        GameObject goFX = MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_HourGlassFX, mCaster.transform.position, Vector3.zero, GetDuration() + m_PowerData.m_WaitingTimeFadeParticules, "Power", GetDuration()).gameObject;
        goFX.transform.parent = mCaster.transform;
        ApplyBonusRechargeEffect();
    }

    /// <summary>
    /// Adds a RechargeBonusEffect to the caster and initialises it with the power duration and the
    /// multiplier adjusted by GetEffect.
    /// </summary>
    void ApplyBonusRechargeEffect() 
    {
        RechargeBonusEffect statusEffect = mCaster.AddStatusEffect<RechargeBonusEffect>(false);
        RechargeBonusEffectData data = new RechargeBonusEffectData();
        data.m_Duration = GetDuration() ;
        data.m_RechargeModifier = GetEffect(m_PowerData.m_RechargeMultiplier);
        data.m_StatusClass = typeof(RechargeBonusEffect);
        statusEffect.Init(data);
    }

    IEnumerator WaitAndPlayAuraSound()
    {
        yield return new WaitForSeconds(1.0f);
        m_AudioSource = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(AURA_SOUND, mCaster.transform);
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.ManagePowerDone(a_IsPowerCanceled);
        // Stops a pending WaitAndPlayAuraSound, so the aura cannot start after the power has
        // ended.
        StopAllCoroutines();

        if(a_IsPowerCanceled)
        {
            if(m_AudioSource != null)
            {
                m_AudioSource.Stop();
                m_AudioSource = null;
            }
            OnPowerDone();
        }
        else
        {
            // Started by name, so renaming WaitAndStopAuraSound breaks this call without a compile
            // error.
            StartCoroutine("WaitAndStopAuraSound");
        }
    }

    /// <summary>
    /// Counts down from 1 for about one second of frame time, lowering the aura volume each frame,
    /// then stops the source and reports the power done.
    /// </summary>
    IEnumerator WaitAndStopAuraSound()
    {
        float sound = 1.0f;
        while(sound > 0.0f)
        {
            sound -= Time.deltaTime;
            // Each frame subtracts the counter's remaining value, not the frame time, from the
            // volume.
            m_AudioSource.volume -= sound;
            yield return null;
        }
        if(m_AudioSource != null)
        {
            m_AudioSource.Stop();
            m_AudioSource = null;
        }
        OnPowerDone();
    }
}

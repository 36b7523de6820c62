/*
 * Casts the pen power through the caster. On unleash it stores the caster in the shared data,
 * attaches an aura to the caster, spawns the pen holder and starts a delayed loop sound.
 * ManagePowerDone stops this component's coroutines and any sounds it started, then reports done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MightyPenPower : Power 
{
    #region Fields

    /// <summary>
    /// Must match the StartLoopingSfx method name, because that coroutine is started and stopped by
    /// string.
    /// </summary>
    private const string DO_START_LOOPING_SFX = "StartLoopingSfx";
    
    private MightyPenData m_PowerData;
    private AudioSource m_AudioSource;
    private AudioSource m_AppearSfx;
    #endregion
    #region Public    
    public override void Cast() 
    {
        m_PowerData = PowerUtil.GetPowerData(EPower.MIGHTY_PEN) as MightyPenData;
        SetPowerData(m_PowerData);
        mCaster.CastPower(EPower.MIGHTY_PEN, this.UnleashPower, null);
    }

    public override void UnleashPower()
    {        
        base.UnleashPower();

        // Set before SpawnPens because the holder and pens read m_Caster from this data during
        // Init.
        m_PowerData.m_Caster = mCaster;

        float duration = GetDuration() + m_PowerData.m_WaitingTimeFadeParticules;

        GameObject aura = FXManager.Instance.PlayFX(m_PowerData.m_AuraFX, mCaster.transform.position, Vector3.zero, duration, "Power", GetDuration(), false).gameObject;
        aura.transform.parent = mCaster.transform;
        SpawnPens();

        // Stopping by name first keeps a second unleash from running two delayed sound timers.
        StopCoroutine(DO_START_LOOPING_SFX);
        StartCoroutine(DO_START_LOOPING_SFX);
    }

    #endregion
    #region Private

    private IEnumerator StartLoopingSfx()
    {
        float time = 0.0f;
        // Accumulates frame time instead of using WaitForSeconds. With a waiting time of 1, the
        // loop sound starts after about one second.
        while(time < m_PowerData.m_LoopSfxWaitingTime)
        {
            time += Time.deltaTime;
            yield return 0;
        }

        m_AppearSfx = GameAudioManager.Instance.Play2DSound(m_PowerData.m_AppearLoopSfxLinkage, 1.0f);
    }

    private void SpawnPens()
    {
        m_AudioSource = GameAudioManager.Instance.Play3DSoundWithParent(m_PowerData.m_ActivationSound, mCaster.transform, 1.0f, 500.0f, 1.0f);
        float duration = GetDuration() + m_PowerData.m_WaitingTimeFadeParticules;

        // The holder lives for the duration plus the fade wait, matching the aura.
        GameObject penParent = FXManager.Instance.PlayFX(m_PowerData.m_PenFX, mCaster.transform.position, Vector3.zero, duration, "Power", GetDuration(), false).gameObject;
        MightyPenParent parent = penParent.GetComponent<MightyPenParent>();
        parent.Init(m_PowerData);
    }

    private IEnumerator WaitAndFadeSound()
    {
        yield return new WaitForSeconds(GetDuration() - m_PowerData.m_SoundFadeTime);
        float timer = 0;
        while ( m_AudioSource.volume > 0f || timer < m_PowerData.m_SoundFadeTime )
        {
            float dt = Time.deltaTime;
            timer += dt;
            m_AudioSource.volume -= dt;
            yield return 0;
        }
    }

    #region OverridePrivate
    protected override void ManagePowerDone(bool a_IsPowerCanceled) 
    {
        base.ManagePowerDone(a_IsPowerCanceled);
        // Cancels the pending loop-sound start if the power ends before it fires.
        StopAllCoroutines();
        if(m_AppearSfx != null)
        {
            m_AppearSfx.Stop();
            m_AppearSfx = null;
        }

        if(m_AudioSource != null)
        {
            m_AudioSource.Stop();
            m_AudioSource = null;
        }
        OnPowerDone();
    }
    #endregion
    #endregion
}

/*
 * Power that shrinks its own caster for the power's duration, changing its defense and speed. Cast
 * loads MinifySurpriseData and asks the caster to cast, and the caster calls back UnleashPower.
 * UnleashPower plays the activation and blue-glow FX at the caster and starts two independent
 * coroutines. One waits the shrink delay and then adds and initialises a ShrinkEffect on the
 * caster. The other plays warning waves near the end and reports the power done.
 */
using UnityEngine;
using System.Collections;

public class MinifySurprisePower : Power
{
    private MinifySurpriseData m_PowerData;
    private const string ACTIVATION_SOUND = "MinifySurprise_SFX";
    private const string WARNING_SOUND = "MinifySurprise_Warning_SFX";
    private const string REGROW_SOUND = "MinifySurprise_V2_SFX";
    public override void Cast()
    {
        m_PowerData = PowerUtil.GetPowerData(EPower.MINIFY_SURPRISE) as MinifySurpriseData;
        SetPowerData(m_PowerData);
        mCaster.CastPower(EPower.MINIFY_SURPRISE, UnleashPower);
    }

    public override void UnleashPower()
    {   
        // Both FX get the duration plus the particle fade time, and then the duration, as timing
        // arguments. Only the blue glow is parented, so only it follows the caster.
        FXManager.Instance.PlayFX(m_PowerData.m_ActivationFX, mCaster.transform.position, Vector3.zero, GetDuration()+ m_PowerData.m_WaitingTimeFadeParticules, "Power", GetDuration());
        GameObject _BlueFx = FXManager.Instance.PlayFX(m_PowerData.m_BlueGlowFX, mCaster.transform.position, Vector3.zero, GetDuration()+ m_PowerData.m_WaitingTimeFadeParticules, "Power", GetDuration()).gameObject;
        _BlueFx.transform.parent = mCaster.transform;

        StartCoroutine(ApplyShrinkEffect());
        StartCoroutine(WaitAndSpawnWarning());
    }
    
    private IEnumerator ApplyShrinkEffect()
    {
        yield return new WaitForSeconds(m_PowerData.m_DelayBeforeShrinkAndGrowth);
        
        GameAudioManager.Instance.Play3DSoundWithParent(ACTIVATION_SOUND, mCaster.transform);
        ShrinkEffect _Shrink = mCaster.AddStatusEffect<ShrinkEffect>();

        if (_Shrink != null)
        {
            ShrinkEffectData _Data = new ShrinkEffectData();
            _Data.m_Duration = GetDuration();
            _Data.m_Target = mCaster;
            _Data.m_Delay = m_PowerData.m_DelayBeforeShrinkAndGrowth;
            _Data.m_DefenseMultiplier = GetNegatifEffect(m_PowerData.m_DefenseMultiplier);
            _Data.m_SpeedMultiplier = GetEffect(m_PowerData.m_SpeedMultiplier);
            _Data.m_ScaleMultiplier = m_PowerData.m_ScaleMultiplier;
            _Data.m_ScaleSpeed = m_PowerData.m_ScaleSpeed;
            _Data.m_SoundToPlay = REGROW_SOUND;
            _Data.m_StatusClass = typeof(ShrinkEffect);

            _Shrink.Init(_Data);
        }
    }
    private IEnumerator WaitAndSpawnWarning()
    {
        // Waits for the part of the duration that comes before the warning. With a duration of 10
        // s and m_WarningSpawnDelay 0.2, this is 10 - 2 = 8 s.
        yield return new WaitForSeconds(GetDuration() - (GetDuration() * m_PowerData.m_WarningSpawnDelay));
        GameAudioManager.Instance.Play3DSoundWithParent(WARNING_SOUND, mCaster.transform);
        GameObject _WarningFX = FXManager.Instance.PlayFX(m_PowerData.m_WarningWavesFX, mCaster.transform.position, Vector3.zero, 1f + m_PowerData.m_WaitingTimeFadeParticules, "Power", GetDuration()).gameObject;
        _WarningFX.transform.parent = mCaster.transform;

        // OnPowerDone runs at warning time. That is independent of when the ShrinkEffect finishes,
        // since the effect got its own duration, delay and regrow sound.
        OnPowerDone();
    }
}

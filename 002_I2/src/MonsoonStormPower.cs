/*
 * Storm power that heals its caster over time and slows every enemy that is targetable when the
 * power is unleashed. UnleashPower starts a cloud FX that follows the caster and a rain FX with a
 * looping sound attached. It then starts the sound fade and applies both effects. The FX and the
 * audio source are kept in fields so that ManagePowerDone can pool the FX and FadeSoundAfterTime
 * can lower the volume.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Tuning values for the storm. m_SlowAmout is passed through GetNegatifEffect before it becomes
/// the enemies' speed multiplier.
/// </summary>
public class MonsoonStormData : PowerData
{
    public float m_HealTickFrequency = 1f;
    public float m_HealTickAmountPercent = 0.02f;
    public float m_SlowAmout = -0.25f;
    public FrimaEngine.RData m_RainFX;
    public FrimaEngine.RData m_CloudFX;
    public FrimaEngine.RData m_SlowFX;
}

public class MonsoonStormPower : Power
{
    private const string LOOP_SFX = "MagicLoop_SFX";
    
    private MonsoonStormData m_PowerData;

    private List<CharacterController> m_Enemies;
    private AudioSource m_AudioSource;
    private PlayingFX m_CloudFX;
    private PlayingFX m_RainFX;

    private const float SLOW_FX_ANGLE = 270f;
    private const float SLOW_FX_Y_OFFSET = 0.1f;
    private const float SOUND_FADE_TIME_OFFSET = 1f;

    public override void Cast()
    {
        m_PowerData = PowerUtil.GetPowerData(EPower.MONSOON_STORM) as MonsoonStormData;
        SetPowerData(m_PowerData);
        mCaster.CastPower(EPower.MONSOON_STORM, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        m_CloudFX = FXManager.Instance.PlayFX(m_PowerData.m_CloudFX, mCaster.transform.position, Vector3.zero, GetDuration() + m_PowerData.m_WaitingTimeFadeParticules, "Power", GetDuration());
        m_CloudFX.transform.parent = mCaster.transform;
        m_RainFX = FXManager.Instance.PlayFX(m_PowerData.m_RainFX, GetRainSpawnPosition(), Vector3.zero, GetDuration() + m_PowerData.m_WaitingTimeFadeParticules, "Power", GetDuration());
        // The loop sound is parented to the rain transform, so it plays from where the rain falls
        // rather than from the caster.
        m_AudioSource = GameAudioManager.Instance.Play3DPowerSfx(LOOP_SFX, m_RainFX.transform);

        StartCoroutine(FadeSoundAfterTime());
        
        ApplyHealEffect();
        ApplySlowToEnemies();
    }

    protected override string[] CreateSfxLinkageList()
    {
        return new string[]{LOOP_SFX};
    }

    private Vector3 GetRainSpawnPosition()
    {
        Vector3 _RainSpawnPos = mCaster.transform.position;

        // During a fight the rain is centred on the current combat zone; otherwise it sits at the
        // caster's position at cast time. The rain FX is not parented, so it does not follow the
        // caster.
        if (EnemySpawnManager.Instance.IsFightOngoing())
        {
            _RainSpawnPos = EnemySpawnManager.Instance.GetCurrentCombatZone().m_Center.position;
        }
        return _RainSpawnPos;
    }
    private void ApplyHealEffect()
    {
        HealEffect _Heal = mCaster.AddStatusEffect<HealEffect>();

        if (_Heal != null)
        {
            // The constructor's value is overwritten at once. With the defaults the heal is 2
            // percent per 1-second tick over the power's duration, tinted blue.
            HealEffectData _Data = new HealEffectData(0);
            _Data.m_Percentage = m_PowerData.m_HealTickAmountPercent;
            _Data.m_Tick = m_PowerData.m_HealTickFrequency;
            _Data.m_Duration = GetDuration();
            _Data.m_Color = Color.blue;
            _Data.m_Caster = mCaster.gameObject;
            _Data.m_StatusClass = typeof(HealEffect);

            _Heal.Init(_Data);
        }
    }

    private void ApplySlowToEnemies()
    {
        m_Enemies = CombatEnemyUtil.GetTargetableEnemyList();
        // The enemy list is taken once, at unleash time, so an enemy that becomes targetable later
        // is not slowed.
        for (int _EnemyIndex = 0; _EnemyIndex < m_Enemies.Count; _EnemyIndex++)
        {
            CharacterController _Character = m_Enemies[_EnemyIndex] as CharacterController;
            ChangeGlobalSpeedEffect _Slow = _Character.AddStatusEffect<ChangeGlobalSpeedEffect>();

            if (_Slow != null)
            {
                ChangeGlobalSpeedEffectData _Data = new ChangeGlobalSpeedEffectData();
                _Data.m_Duration = GetDuration();
                _Data.m_SpeedMultiplier = GetNegatifEffect(m_PowerData.m_SlowAmout);
                _Data.m_SlowFX = m_PowerData.m_SlowFX;
                _Data.m_PoolName = "Power";
                _Data.m_SlowFXLocalEulerAngle = new Vector3(SLOW_FX_ANGLE, 0, 0);
                _Data.m_SlowFXLocalPosition = new Vector3(0, SLOW_FX_Y_OFFSET, 0);  
                _Data.m_Color = Color.yellow;
                _Data.m_StatusClass = typeof(ChangeGlobalSpeedEffect);
                _Slow.Init(_Data);
            }
        }
    }

    private IEnumerator FadeSoundAfterTime()
    {
        // Fading starts SOUND_FADE_TIME_OFFSET seconds before the end, and the volume drops by the
        // frame time each frame. From a volume of 1 the fade takes about one second, so a 10 s
        // storm fades from about 9 s to 10 s.
        yield return new WaitForSeconds(GetDuration() - SOUND_FADE_TIME_OFFSET);
        while( m_AudioSource.volume > 0 )
        {
            m_AudioSource.volume -= Time.deltaTime;
            yield return null;
        }
    }

    protected override void ManagePowerDone(bool a_IsEndPower)
    {
        base.ManagePowerDone(a_IsEndPower);

        // The rain and cloud FX are returned to the pool only when a_IsEndPower is true.
        // OnPowerDone runs in both cases.
        if (a_IsEndPower)
        {
            m_RainFX.AddToPool();
            m_CloudFX.AddToPool();
        }
        OnPowerDone();
    }
}

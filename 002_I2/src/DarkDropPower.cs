/*
 * Defines the tuning values for a power that leaves a damaging trail behind the caster, and the
 * power that uses them. UnleashPower plays the rise sound and effect, then adds a
 * DarkDropTrailEffect status to the caster. It fills that status with duration, damage, collider
 * and trail assets, hit frequency and the enemy layer. ManagePowerDone stops the footstep sound
 * the trail effect started, then reports completion at once, whether or not the power was
 * canceled.
 */
using UnityEngine;
using FrimaEngine;

public class DarkDropData : PowerData
{
    public RData m_FX_Dot;
    public RData m_FX_Rise;
    public RData m_FX_Trail;
    public RData m_TrailCollider;
    /// <summary>
    /// Extra seconds the trail keeps working after the effect ends. The power also copies it into
    /// the trail's collider destroy frequency.
    /// </summary>
    public float m_TrailDurationAdded = 3;
    public float m_EffectDuration = 4;
    public float m_FXRiseDuration = 5;
    public int m_BaseDamage = 25;
    public float m_AttackPowerPercent = 1;
    public float m_HitFrequency = 1;
    public float m_FX_TrailFadeIn = 1.5f;
}

public class DarkDropPower : Power
{
    private GameObject m_TrailFx;
    private DarkDropData m_TypedPowerData;
    float m_TimeLeft;

    public override void Cast()
    {
        m_TypedPowerData = PowerUtil.GetPowerData(EPower.DARK_DROP) as DarkDropData;
        SetPowerData(m_TypedPowerData);
        mCaster.CastPower(m_TypedPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        FrimaEngine.MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound("DarkDrop_Rise_SFX");
        FrimaEngine.MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_FX_Rise, mCaster.transform.position, Vector3.forward, m_TypedPowerData.m_FXRiseDuration, "Power");

        DarkDropTrailEffect lDarkDropTrailEffect = mCaster.AddStatusEffect<DarkDropTrailEffect>();
        // Damage is computed once, at unleash, from the base damage and the attack-power percent.
        // Stat changes during the trail do not alter it.
        int damage = GetDamage(m_TypedPowerData.m_BaseDamage, m_TypedPowerData.m_AttackPowerPercent);

        DarkDropTrailEffectData lInfo = new DarkDropTrailEffectData();
        lInfo.m_Duration = GetDuration();
        lInfo.m_PowerColor = m_TypedPowerData.PowerColor;
        lInfo.m_TrailDurationAdded = m_TypedPowerData.m_TrailDurationAdded;
        lInfo.m_FX_TrailFadeIn = m_TypedPowerData.m_FX_TrailFadeIn;
        lInfo.m_EffectDuration = m_TypedPowerData.m_EffectDuration;
        lInfo.m_StatusClass = typeof(DarkDropTrailEffect);
        lInfo.m_ColliderRData = m_TypedPowerData.m_TrailCollider;
        lInfo.m_TrailRData = m_TypedPowerData.m_FX_Trail;
        // The same value as m_TrailDurationAdded is reused here.
        lInfo.m_DestroyColliderFrequency = m_TypedPowerData.m_TrailDurationAdded;
        lInfo.m_HitFrequency = m_TypedPowerData.m_HitFrequency;
        // Restricts the trail's hits to the enemy layer, so the caster and allies are not hit.
        lInfo.m_HitLayer = LayerMaskConstants.ENEMY;
        lInfo.m_PowerID = m_TypedPowerData.PowerID;
        lInfo.m_Parent = mCaster;
        lInfo.m_Damage = damage;

        lDarkDropTrailEffect.Init(lInfo);
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.ManagePowerDone(a_IsPowerCanceled);

        // DarkDropTrailEffect starts this sound, so the power stops it when it ends.
        FrimaEngine.MonoSingleton<FrimaEngine.AudioManager>.Instance.StopSound("DarkDrop_Footstep_SFX");

        OnPowerDone();
    }
}

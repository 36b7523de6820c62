/*
 * Casts the ice dragon power. Cast loads the typed data and hands control to the caster's
 * CastPower with two callbacks: OnJumpStartCallback plays the dragon FX, and UnleashPower handles
 * the release. UnleashPower attaches an IceDragonTrailEffect status to the caster and fills its
 * data with duration, FX, enemy layer, slow and attack modifiers and spike damage. It then calls
 * OnPowerDone at once, so the trail keeps running as a status effect after the power is done.
 */
using UnityEngine;
using FrimaEngine;

public class IceDragonPower : Power {
	
    /// <summary>
    /// Set in Cast; both callbacks read it, so Cast must run before either fires.
    /// </summary>
    private IceDragonData mTypedPowerData;
	
    public IceDragonPower() : base() {}

    public override void Cast() {
        mTypedPowerData = PowerUtil.GetPowerData(EPower.ICE_DRAGON) as IceDragonData;
        SetPowerData(mTypedPowerData);

        mCaster.CastPower(EPower.ICE_DRAGON, UnleashPower, OnJumpStartCallback);
    }

    private void OnJumpStartCallback() {
        MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_DragonFX, mCaster.transform.position, Vector3.zero, 3, "Power");
    }

    public override void UnleashPower() {
        MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_CastEndFX, mCaster.transform.position, Vector3.zero, 3, "Power");

        MonoSingleton<AudioManager>.Instance.PlaySound("IceDragon_Roar_SFX", 1f, 0f, 0f);

        // May return null; then no trail is made, but OnPowerDone still runs below.
        IceDragonTrailEffect trailEffect = mCaster.AddStatusEffect<IceDragonTrailEffect>(false);

        if (trailEffect != null) {
            IceDragonData data = PowerUtil.GetPowerData(EPower.ICE_DRAGON) as IceDragonData;

            IceDragonTrailEffectData trailData = new IceDragonTrailEffectData();
            trailData.m_Duration = GetDuration();
            trailData.m_StatusClass = typeof(IceDragonTrailEffect);
            trailData.m_Caster = mCaster.gameObject;
            trailData.m_ColliderRData = data.m_ColliderFX;
            trailData.m_TrailRData = data.m_TrailFX;
            trailData.m_HitLayer = LayerMaskConstants.ENEMY;
            trailData.m_Parent = mCaster;
            
            // The trail stores these modifiers, subtracts them from an enemy on entry and adds
            // them back on exit.
            trailData.m_SpeedModifier = GetEffect(data.m_SpeedModifier);
            trailData.m_AttackModifier = GetEffect(data.m_AttackModifier);
            trailData.m_SpikeRiseDamage = GetDamage(data.m_SpikeRiseFlatBaseDamage, data.m_SpikeRiseAttackPowerPercent);
            trailData.m_SpikeShatterDamage = GetDamage(data.m_SpikeShatterFlatBaseDamage, data.m_SpikeShatterAttackPowerPercent);

            trailEffect.Init(trailData);
        }

        OnPowerDone();
    }
}

/*
 * Casts the jungle dragon power. CastPower gets a jump-start callback for the dragon FX and
 * UnleashPower for the release. UnleashPower computes the poison damage once and attaches a
 * JungleDragonTrailEffect to the caster with that damage, duration, FX and enemy layer. It then
 * calls OnPowerDone straight away, leaving the trail to run as a status effect.
 */
using UnityEngine;
using FrimaEngine;

public class JungleDragonPower : Power {
    private JungleDragonData mTypedPowerData;
	
    public JungleDragonPower() : base() {}
	
    public override void Cast()
    {
        mTypedPowerData = PowerUtil.GetPowerData(EPower.JUNGLE_DRAGON) as JungleDragonData; 
        SetPowerData(mTypedPowerData);
		
        mCaster.CastPower(EPower.JUNGLE_DRAGON, UnleashPower, OnJumpStartCallback);
    }

    private void OnJumpStartCallback() 
    {
        MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_DragonFX, mCaster.transform.position, Vector3.zero, 3, "Power");
    }
	
    public override void UnleashPower()
    {
        MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_CastEndFX, mCaster.transform.position, Vector3.zero, 3, "Power");
		
        MonoSingleton<AudioManager>.Instance.PlaySound("JungleDragon_Roar_SFX", 1f, 0f, 0f);

        // When this is null, no trail is made, but the power still finishes below.
        JungleDragonTrailEffect trailEffect = mCaster.AddStatusEffect<JungleDragonTrailEffect>(false);

        if (trailEffect != null) {
            JungleDragonData data = PowerUtil.GetPowerData(EPower.JUNGLE_DRAGON) as JungleDragonData;

			// Fixed at cast time; the trail only copies this value and never recomputes it.
			int damage = GetDamage(data.m_PoisonDotBaseDamage, data.m_PoisonAttackPowerPercent);

			JungleDragonTrailEffectData trailData = new JungleDragonTrailEffectData();
            trailData.m_Duration = GetDuration();
            trailData.m_StatusClass = typeof(JungleDragonTrailEffect);
            trailData.m_Caster = mCaster.gameObject;
            trailData.m_ColliderRData = data.m_ColliderFX;
            trailData.m_TrailRData = data.m_TrailFX;
            trailData.m_HitLayer = LayerMaskConstants.ENEMY;
			trailData.m_PoisonDamage = damage;
            trailData.m_Parent = mCaster;

            trailEffect.Init(trailData);
        }

        OnPowerDone();
    }
}

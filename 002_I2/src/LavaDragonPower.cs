/*
 * Casts the lava dragon power. Cast hands UnleashPower and a jump-start FX callback to the
 * caster's CastPower. UnleashPower plays the cast-end FX and three sounds, one of them a fire loop
 * on the caster. It then attaches a LavaDragonTrailEffect with lava damage, its hit frequency,
 * nova damage and radius, and finishes the power. OnPowerDone is overridden to stop the fire loop
 * before the base completion.
 */
using UnityEngine;
using FrimaEngine;

public class LavaDragonPower : Power {
	private LavaDragonData mTypedPowerData;
	
	public LavaDragonPower() : base() {}
	
	public override void Cast() 
	{
        mTypedPowerData = PowerUtil.GetPowerData(EPower.LAVA_DRAGON) as LavaDragonData; 
		SetPowerData(mTypedPowerData);
		
		mCaster.CastPower(EPower.LAVA_DRAGON, UnleashPower, OnJumpStartCallback);
	}

    private void OnJumpStartCallback() 
    {
		MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_DragonFX, mCaster.transform.position, Vector3.zero, 3, "Power");
    }
	
	public override void UnleashPower()
	{
		MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_CastEndFX, mCaster.transform.position, Vector3.zero, 3, "Power");
		
		MonoSingleton<AudioManager>.Instance.PlaySound("LavaDragon_Roar_SFX", 1f, 0f, 0f);
		MonoSingleton<AudioManager>.Instance.PlaySound("Power_FlameDragon", 1f, 0f, 0f);
		MonoSingleton<AudioManager>.Instance.PlaySound("LavaDragon_FireLoop_SFX", mCaster.transform, 1f, 0f, 0f);

		LavaDragonTrailEffect trailEffect = mCaster.AddStatusEffect<LavaDragonTrailEffect>(false);

		if (trailEffect != null) 
		{
            LavaDragonData data = PowerUtil.GetPowerData(EPower.LAVA_DRAGON) as LavaDragonData;

			LavaDragonTrailEffectData trailData = new LavaDragonTrailEffectData();
			trailData.m_Duration = GetDuration();
			trailData.m_StatusClass = typeof(LavaDragonTrailEffect);
			trailData.m_Caster = mCaster.gameObject;
			trailData.m_ColliderRData = data.m_ColliderFX;
			trailData.m_TrailRData = data.m_TrailFX;
			trailData.m_HitLayer = LayerMaskConstants.ENEMY;
			// Both damages are computed once here from base values and power percents.
			trailData.m_LavaDamage = GetDamage(data.m_LavaDotBaseDamage, data.m_LavaDamagePowerPercent);
			trailData.m_LavaHitFrequency = data.m_LavaDamageHitFrequency;
			trailData.m_NovaDamage = GetDamage(data.m_NovaFlatBaseDamage, data.m_NovaDamagePowerPercent);
			trailData.m_NovaRadius = data.m_NovaRadius;
            trailData.m_Parent = mCaster;
			
			trailEffect.Init(trailData);
		}
		
		// This call runs the override below, so the stop for the fire loop is issued within the
		// same call that started it.
		OnPowerDone();
    }

	/// <summary>
	/// Any caller of OnPowerDone stops the loop; base.OnPowerDone still runs afterward.
	/// </summary>
	public override void OnPowerDone()
	{
		MonoSingleton<AudioManager>.Instance.StopSound("LavaDragon_FireLoop_SFX", 2f);
		
		base.OnPowerDone();
	}
}

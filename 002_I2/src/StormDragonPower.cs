/*
 * Casts the storm dragon power. The caster's jump-start callback plays the dragon FX, and
 * UnleashPower plays the end FX and roar, then puts a StormDragonTrailEffect on the caster with
 * the damage values, FX references and duration. The power reports done right after, and the trail
 * effect runs for the duration on its own.
 */
using UnityEngine;

public class StormDragonPower : Power
{
	#region Class & Subclass Variables
	private StormDragonData mTypedPowerData;
	#endregion


	#region Main Methods
    public override void Cast()
    {
        mTypedPowerData = PowerUtil.GetPowerData(EPower.STORM_DRAGON) as StormDragonData;
		
		SetPowerData(mTypedPowerData);

		mCaster.CastPower(EPower.STORM_DRAGON, UnleashPower, OnJumpStartCallback);	
    }

	private void OnJumpStartCallback()
	{
		FrimaEngine.MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_DragonFX, mCaster.transform.position, Vector3.zero, 3);
	}
	
	public override void UnleashPower()
	{
		FrimaEngine.MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_CastEndFX, mCaster.transform.position, Vector3.zero, 3);
		FrimaEngine.MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound("StormDragon_Roar_SFX");

		StormDragonTrailEffect tEffect = mCaster.AddStatusEffect<StormDragonTrailEffect>();
        // Both damage values are computed once, at unleash, from the data's flat base and attack
        // power percent.
        int tElectrocuteDamage = GetDamage(mTypedPowerData.m_ElectrocuteFlatBaseDamage, mTypedPowerData.m_ElectrocuteAttackPowerPercent);
		int tExplodeDamage = GetDamage(mTypedPowerData.m_OrbExplosionFlatBaseDamage, mTypedPowerData.m_OrbExplosionAttackPowerPercent);

        StormDragonTrailEffectData tEffectData = new StormDragonTrailEffectData();
		tEffectData.m_Duration = GetDuration();
		tEffectData.m_StatusClass = typeof(StormDragonTrailEffect);
		tEffectData.m_Caster = mCaster.gameObject;
		tEffectData.m_ColliderRData = mTypedPowerData.m_ColliderFX;
		tEffectData.m_TrailRData = mTypedPowerData.m_TrailFX;
		tEffectData.m_HitLayer =  LayerMaskConstants.ENEMY ;
        tEffectData.m_ElectrocuteDamage = tElectrocuteDamage;
		tEffectData.m_ExplodeDamage = tExplodeDamage;
		tEffectData.m_Parent = mCaster;

        tEffect.Init(tEffectData);

        OnPowerDone();
    }
	#endregion
}

/*
 * Makes the caster's weapon glow and turns each hit it lands into a heal. UnleashPower attaches a
 * glow effect, chosen by knight type, to the weapon bone and subscribes OnHitEnemy to the caster's
 * hit event. Each hit spawns an impact effect and a heal particle that flies from the enemy back
 * to the caster, carrying a share of the damage. ManagePowerDone stops the sound, pools the glow
 * and unsubscribes.
 */
using UnityEngine;
using FrimaEngine;

public class BladeOfBraveryPower : Power
{
	private BladeOfBraveryData mTypedPowerData;
	private GameObject mWeaponGlowFX;

	public override void Cast()
	{
		mTypedPowerData = PowerUtil.GetPowerData(EPower.BLADE_OF_BRAVERY) as BladeOfBraveryData;
		SetPowerData(mTypedPowerData);
		mCaster.CastPower(EPower.BLADE_OF_BRAVERY, UnleashPower);
	}
	
	public override void UnleashPower()
	{
		base.UnleashPower();
		MonoSingleton<AudioManager>.Instance.PlaySound("Power_BladeOfBravery");
		// Macy and Lance reuse Clay's glow effect.
		switch(mCaster.GetKnightType())
		{
			case EKnightType.Clay:
				mWeaponGlowFX = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_ClayGlowFX, mCaster.GetWeaponBone().position, mCaster.GetWeaponBone().up).gameObject as GameObject;
				break;
			case EKnightType.Aaron:
				mWeaponGlowFX = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_AaronGlowFX, mCaster.GetWeaponBone().position, mCaster.GetWeaponBone().up).gameObject as GameObject;
				break;
			case EKnightType.Axl:
				mWeaponGlowFX = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_AxlGlowFX, mCaster.GetWeaponBone().position, mCaster.GetWeaponBone().up).gameObject as GameObject;
				break;
			case EKnightType.Macy:
				mWeaponGlowFX = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_ClayGlowFX, mCaster.GetWeaponBone().position, mCaster.GetWeaponBone().up).gameObject as GameObject;
				break;
			case EKnightType.Lance:
				mWeaponGlowFX = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_ClayGlowFX, mCaster.GetWeaponBone().position, mCaster.GetWeaponBone().up).gameObject as GameObject;
				break;
		}
		// Parenting to the weapon bone and zeroing the local transform keeps the glow on the blade
		// as it swings.
		mWeaponGlowFX.transform.parent = mCaster.GetWeaponBone();
		mWeaponGlowFX.transform.localPosition = Vector3.zero;
		mWeaponGlowFX.transform.localRotation = Quaternion.Euler(Vector3.zero);

		mCaster.OnHitEnemy += OnHitEnemy;

	}
	
	void OnHitEnemy(GameObject aEnemy, int aDamage)
	{
		MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_ImpactFX, aEnemy.transform.position, Vector3.forward, 1, "Power");
        Vector3 to = aEnemy.transform.position;
        to.y = 1;
		// The heal particle starts at height 1 above the enemy.
		GameObject tmpFX = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_HealFX, to, Vector3.forward, 0, "Power").gameObject;
        // The heal is the damage times HealPercentage, truncated: 45 damage at 0.3 heals 13.
        tmpFX.GetComponent<BladeOfBraveryHealParticle>().Init(aEnemy.gameObject, mCaster , new HealEffectData( (int)(aDamage * mTypedPowerData.HealPercentage)), "BladeOfBravery_Heal_SFX");

    }
	
	override protected void ManagePowerDone (bool a_IsPowerCanceled)
	{
		base.ManagePowerDone(a_IsPowerCanceled);
		
		MonoSingleton<AudioManager>.Instance.StopSound("Power_BladeOfBravery", 1f);
		MonoSingleton<FXManager>.Instance.AddToPool(mWeaponGlowFX, "Power");
		// Unsubscribing stops later hits from spawning heals once the power has ended.
		mCaster.OnHitEnemy -= OnHitEnemy;

		// call this at the end of the power to make sure PowerController will know that we are done with this power
		OnPowerDone();
	}	
}

/*
 * UnleashPower plays the roar and its 4-second effect, then finds every enemy-layer collider
 * within the scaled radius of this object. It pushes each enemy directly away from the centre with
 * the scaled force and stuns it for the scaled duration. The power reports done in the same call,
 * so nothing is left running.
 */
using FrimaEngine;
using UnityEngine;

public class RoaringRighteousnessPower : Power
{
	private RoaringRighteousnessData mTypedPowerData;

	public override void Cast()
	{
		mTypedPowerData = PowerUtil.GetPowerData(EPower.ROARING_RIGHTEOUSNESS) as RoaringRighteousnessData;
		SetPowerData(mTypedPowerData);
		mCaster.CastPower(EPower.ROARING_RIGHTEOUSNESS, UnleashPower);
	}

	public override void UnleashPower()
	{
        MonoSingleton<AudioManager>.Instance.PlaySound("RoaringRighteousness_Roaring_SFX");
        MonoSingleton<FXManager>.Instance.PlayFX(EFX.ROARING_RIGHTEOUSNESS, base.transform.position, Vector3.forward, 4f, "Power");
		// Radius, force and stun time all pass through GetEffect, so power modifiers scale all
		// three.
		Collider[] array = Physics.OverlapSphere(base.transform.position, GetEffect(mTypedPowerData.m_KnockbackRadius), (int)LayerMaskConstants.ENEMY);
		for (int num = array.Length - 1; num >= 0; num--)
		{
			// The loop relies on every enemy-layer collider carrying a CharacterController.
			CharacterController component = array[num].GetComponent<CharacterController>();
			// The direction points from this object to the enemy and is normalised before use. For
			// example, an enemy at (3,0,4) from the centre gives (0.6,0,0.8).
			Vector3 aForceDirection = component.transform.position - base.transform.position;
			component.KnockBack(aForceDirection.normalized, GetEffect(mTypedPowerData.m_KnockbackForce));
			StunnedEffect stunnedEffect = component.AddStatusEffect<StunnedEffect>();
			// If AddStatusEffect returns null, the enemy gets no stun but keeps the knockback.
			if (stunnedEffect != null)
			{
				StatusEffectData statusEffectData = new StatusEffectData();
				statusEffectData.m_Duration = GetEffect(mTypedPowerData.m_StunDuration);
				statusEffectData.m_StatusClass = typeof(StunnedEffect);
				stunnedEffect.Init(statusEffectData);
			}
		}
		OnPowerDone();
	}
}

/*
 * Cast registers the slime data and hands UnleashPower to the caster. Unleashing plays the sound,
 * spawns the rain emitter 20 units above the caster and starts it with the caster, computed
 * damage, the enemy mask and m_Range as its radius.
 */
using System; // Action
using UnityEngine;
using FrimaEngine;

public class SlimeBlastPower : Power
{
	public override void Cast()
	{
		SlimeBlastData mTypedPowerData = PowerUtil.GetPowerData(EPower.SLIME_BLAST) as SlimeBlastData;
		SetPowerData(mTypedPowerData);
		mCaster.CastPower(EPower.SLIME_BLAST, new Action(UnleashPower));
	}

	public override void	UnleashPower()
	{
		AudioManager.Instance.PlaySound("Power_SlimeBlast");

		SlimeBlastData	data = (SlimeBlastData)mPowerData;
		Vector3			position = mCaster.transform.position;
		position.y += 20;

		GameObject rainGO = FXManager.Instance.PlayFX(data.m_SlimeBlastRain, position, Vector3.forward, 0.0f, "Power").gameObject;
		rainGO.GetComponentInChildren<SlimeBlastRain>().Init(mCaster, GetDamage(data.m_FlatBaseDamage, data.m_AttackPowerPercent), LayerMaskConstants.ENEMY, data.m_Range);
		// Completion is signalled right away, so the rain keeps running on its own until its
		// stopper ends it.
		OnPowerDone();
	}
}

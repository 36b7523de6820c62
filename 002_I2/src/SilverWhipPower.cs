/*
 * Unleashing spawns the whip effect at the caster, subscribes DoPowerDamage to the whip's
 * enemy-hit event and starts the whip's hunting loop. Each hit deals blue-scaled damage, and if
 * the enemy survives it is paralyzed for Imobilize seconds. When the power ends, the handler is
 * unsubscribed, the whip's coroutines are stopped, the effect returns to the pool and completion
 * is signalled.
 */
using UnityEngine;
using FrimaEngine;
using System; // Action

public class SilverWhipPower : Power
{
	SilverWhipData mTypedPowerData;
	GameObject		mWhipFX;
	Whip			mWhip;

	public override void	Cast()
	{
		mTypedPowerData = PowerUtil.GetPowerData(EPower.SILVER_WHIP) as SilverWhipData;
		SetPowerData(mTypedPowerData);
		mCaster.CastPower(EPower.SILVER_WHIP, new Action(UnleashPower));
	}

	public override void	UnleashPower()
	{
		base.UnleashPower();
		AudioManager.Instance.PlaySound("Power_SilverWhip");
		mWhipFX = FXManager.Instance.PlayFX(mTypedPowerData.m_SilverWhipFX, mCaster.transform.position, Vector3.forward, 0.0f, "Power").gameObject;
		mWhip = mWhipFX.GetComponent<Whip>();
		mWhip.OnHitEnemy += DoPowerDamage;
		mWhip.Spawn(mCaster);
		mWhip.StartSilverWhipGame();
	}

	void	DoPowerDamage(CharacterController aEnemy)
	{
		// The hit carries no source character, and its damage is scaled for the blue color.
		HitData hit = new HitData(PowerUtil.GetDamage(mTypedPowerData.FlatBaseDamage, mTypedPowerData.AttackPowerPercent, EPowerColor.BLUE), null, EPowerColor.BLUE);
		if (aEnemy != null)
		{
			aEnemy.ReceiveHit(hit);
			// Only surviving enemies are paralyzed, and AddStatusEffect can return null, which
			// skips the effect.
			if (!aEnemy.IsDead())
			{
				ParalyzedEffect		snareStatEff = aEnemy.AddStatusEffect<ParalyzedEffect>();
				if (snareStatEff != null)
				{
					StatusEffectData	data = new StatusEffectData();
					data.m_Duration = mTypedPowerData.Imobilize;
					data.m_StatusClass = typeof(ParalyzedEffect);
					data.m_Color = Color.white;
					snareStatEff.Init(data);
				}
			}
		}
	}

	protected override void	ManagePowerDone(bool a_IsPowerCanceled)
	{
		base.ManagePowerDone(a_IsPowerCanceled);
		// Unsubscribing before pooling keeps a reused whip object from calling back into this
		// power.
		mWhip.OnHitEnemy -= DoPowerDamage;
		mWhip.OnPowerDeactivated();
		FXManager.Instance.AddToPool(mWhipFX, "Power");
		OnPowerDone();
	}
}

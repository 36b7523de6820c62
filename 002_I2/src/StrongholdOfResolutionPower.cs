/*
 * Runs a timed aura around the caster. Once the caster unleashes it, an activation effect follows
 * the caster on the ground plane. Every frame, colliders on one physics layer near the caster are
 * scanned, and each enemy whose hawk cooldown has dropped below zero gets an impact effect and,
 * 1.25 seconds later, a hit. A coroutine ends the power after the data's Duration by stopping the
 * loop sound and calling OnPowerDone. Cast must run first, since it loads the typed data that
 * every other method reads.
 */
using FrimaEngine;
using System.Collections.Generic;
using UnityEngine;

public class StrongholdOfResolutionPower : Power
{
	private StrongholdOfResolutionData mTypedPowerData;

	private GameObject mStrongholdFXGO;

	private GameObject mActivateFX;

	public override void Cast()
	{
		// Loads the typed data, then hands UnleashPower to the caster as the callback to run when
		// the cast goes off.
		mTypedPowerData = (PowerUtil.GetPowerData(EPower.STRONGHOLD_OF_RESOLUTION) as StrongholdOfResolutionData);
		SetPowerData(mTypedPowerData);
		mCaster.CastPower(EPower.STRONGHOLD_OF_RESOLUTION, UnleashPower);
	}

	public override void UnleashPower()
	{
		MonoSingleton<AudioManager>.Instance.PlaySound("Power_StrongholdOfResolution", 1f);
		mActivateFX = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_FX_Activate, mCaster.gameObject.transform.position, Vector3.zero, mTypedPowerData.Duration, "Power", mTypedPowerData.m_FadeoutStartTime, false).gameObject;
		MonoSingleton<AudioManager>.Instance.PlaySound("StrongholdOfResolution_Loop_SFX");
		StartCoroutine(TimePower());
	}

	private System.Collections.IEnumerator TimePower()
	{
		yield return new WaitForSeconds(mTypedPowerData.Duration);
		MonoSingleton<AudioManager>.Instance.StopSound("StrongholdOfResolution_Loop_SFX", 1f);
		OnPowerDone();
	}

	private void Update()
	{
		// Does nothing until UnleashPower has stored the activation effect. Only x and z track the
		// caster, so the effect keeps its own height.
		if (mActivateFX)
		{
			var vector = mActivateFX.transform.position;
			vector.x = mCaster.transform.position.x;
			vector.z = mCaster.transform.position.z;
			mActivateFX.transform.position = vector;
			Collider[] overlapSphere = Physics.OverlapSphere(mCaster.transform.position, mTypedPowerData.m_AuraRange, 1 << 16);
			Collider[] array = overlapSphere;
			for (int i = 0; i < array.Length; i++)
			{
				Collider collider = array[i];
				EnemyController component = collider.gameObject.GetComponent<EnemyController>();
				if (component)
				{
					// The cooldown lives on the enemy and only counts down while the enemy stays
					// inside the aura. With m_AttackCooldown at 2, an enemy that stays in range is
					// struck about every 2 seconds.
					if (component.HawkAttackCooldown < 0f)
					{
						GameObject gameObject = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_FX_Impact, component.transform.position, Vector3.zero, mTypedPowerData.m_AttackCooldown, "Power", -1f, false).gameObject;
						SimpleLookat simpleLookat = gameObject.GetComponent<SimpleLookat>();
						simpleLookat.target = component.gameObject;
						component.HawkAttackCooldown = mTypedPowerData.m_AttackCooldown;
						StartCoroutine(DamageEnemy(component));
					}
					else
					{
						component.HawkAttackCooldown -= Time.deltaTime;
					}
				}
			}
		}
	}

	private System.Collections.IEnumerator DamageEnemy(EnemyController aEnemyController)
	{
		MonoSingleton<AudioManager>.Instance.PlaySound("Power_StrongholdOfResolution", 1f);
		yield return new WaitForSeconds(1.25f);
		// Damage is computed when the delayed hit lands, not when the impact effect starts.
		int damage = GetDamage(mTypedPowerData.m_FlatBaseDamage, mTypedPowerData.m_AttackPowerPercent);
		HitData hit = new HitData(damage, mCaster, mTypedPowerData.PowerColor);
		aEnemyController.ReceiveHit(hit);
	}
}

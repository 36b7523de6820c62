/*
 * Casts Gauntlet of Truth. After an activation FX and sound, it adds a received-damage modifier to
 * each targetable enemy for the power's duration. It then ends the power at once, leaving the
 * status effects to run on their own timers.
 */
using FrimaEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class GauntletOfTruthPower : Power
{
	private GauntletOfTruthData mTypedPowerData;
	
	public override void Cast()
	{
		mTypedPowerData = PowerUtil.GetPowerData(EPower.GAUNTLET_OF_TRUTH) as GauntletOfTruthData;
		SetPowerData(mTypedPowerData);
		mCaster.CastPower(EPower.GAUNTLET_OF_TRUTH, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();
		StartCoroutine(ActivatePower());
	}

	private IEnumerator ActivatePower()
	{
		MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_ActivateFX, mCaster.transform.position, Vector3.up, 2f, "Power");
		MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound("Power_GauntletOfTruth",1f);
		// The debuff lands 0.6 s after the FX starts.
		yield return new WaitForSeconds(0.6f);
		List<CharacterController> enemies = CombatEnemyUtil.GetTargetableEnemyList();

		// The foreach casts each listed CharacterController to EnemyController.
		foreach (EnemyController enemy in enemies)
		{
			ReceivedDamageModifierEffect effect = enemy.AddStatusEffect<ReceivedDamageModifierEffect>();
			
			// AddStatusEffect can return null; those enemies are skipped.
			if (effect != null)
			{
				ReceivedDamageModifierEffectData data = new ReceivedDamageModifierEffectData();
				
				data.m_Duration = GetDuration();
				// The multiplier is stored in the field named DamageReduction.
				data.DamageReduction = mTypedPowerData.m_DamageMultiplier;
				data.m_Color = Color.yellow;
				
				effect.Init(data);
			}
		}
		
		MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		base.ManagePowerDone(a_IsPowerCanceled);
		OnPowerDone();
	}
}

/*
 * Casts the target blaster. Cast loads the typed data and hands UnleashPower to the caster as its
 * callback. UnleashPower marks every hittable enemy within 30 units of the power: it attaches a
 * glow and starts a coroutine for each one. After one second, each coroutine spawns a HUD marker
 * that follows that enemy and adds a received-damage modifier for the power's duration.
 * ManagePowerDone stops the magic loop sound and signals completion.
 */
using System;
using System.Collections;
using FrimaEngine;
using UnityEngine;

public class TargetBlasterPower : Power
{
	private TargetBlasterData mTypedPowerData;

	private Camera m_HudCamera;

	public TargetBlasterPower()
	{
	}

	public override void Cast()
	{
		// The typed data must be stored before casting, because UnleashPower and the coroutine
		// read it.
		this.mTypedPowerData = (PowerUtil.GetPowerData(EPower.TARGET_BLASTER) as TargetBlasterData);
		base.SetPowerData(this.mTypedPowerData);
		this.mCaster.CastPower(EPower.TARGET_BLASTER, new Action(this.UnleashPower), null);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();
		// The first screen camera is the HUD camera. Each marker is given it to project its
		// position.
		this.m_HudCamera = MonoSingleton<CombatManager>.Instance.CombatHUD.m_ScreenCameras[0];
		MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound("MagicLoop", 1f, 0f, 0f);
		MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound("Power_TargetBlaster", 1f, 0f, 0f);
		// Only colliders on enemy layers are found, and of those only ones carrying a
		// HitableObject are marked.
		Collider[] colliders = Physics.OverlapSphere(base.transform.position, 30f, (int)LayerMaskConstants.ENEMY);
		for (int i = 0; i < colliders.Length; i++)
		{
			Collider collider = colliders[i];
			if (collider.gameObject.GetComponent<HitableObject>() != null)
			{
				// The glow lives for the glow duration plus the particle fade wait, and starts
				// fading at the glow duration. Parenting it to the enemy makes it follow that
				// enemy.
				Transform transform = MonoSingleton<FXManager>.Instance.PlayFX(this.mTypedPowerData.m_FX_TargetBlaster_Glow, collider.transform.position, Vector3.zero, this.mTypedPowerData.m_GlowDuration + this.mTypedPowerData.m_WaitingTimeFadeParticules, "Power", this.mTypedPowerData.m_GlowDuration, false).transform;
				transform.SetParent(collider.transform);
				base.StartCoroutine(this.PlayTargetBlasterUI(collider));
			}
		}
	}

	private IEnumerator PlayTargetBlasterUI(Collider aEnemy)
	{
		// The marker and the debuff arrive one second after the glow, and each enemy has its own
		// coroutine.
		yield return new WaitForSeconds(1f);
		// The marker's lifetime is the power duration plus the fade wait, so it can fade out after
		// the debuff ends.
		GameObject target = MonoSingleton<FXManager>.Instance.PlayFX(this.mTypedPowerData.m_FX_TargetBlaster_UI, aEnemy.gameObject.transform.position, Vector3.back, base.GetDuration() + this.mTypedPowerData.m_WaitingTimeFadeParticules, "Power", base.GetDuration(), false).gameObject;
		target.GetComponentInChildren<TargetBlaster>().Init(aEnemy.gameObject, this.mTypedPowerData, this.m_HudCamera);
		EnemyController enemyController = aEnemy.gameObject.GetComponent<EnemyController>();
		ReceivedDamageModifierEffect receivedDamageEffect = enemyController.AddStatusEffect<ReceivedDamageModifierEffect>(false);
		// AddStatusEffect can return null, and in that case no modifier data is applied.
		if (receivedDamageEffect != null)
		{
			ReceivedDamageModifierEffectData receivedDamageModifierEffectData = new ReceivedDamageModifierEffectData();
			// The data's percentage goes through the base GetEffect before it becomes the modifier
			// value.
			receivedDamageModifierEffectData.DamageReduction = base.GetEffect(this.mTypedPowerData.m_DamageMultiplierPercentage);
			receivedDamageModifierEffectData.m_Duration = base.GetDuration();
			receivedDamageModifierEffectData.m_StatusClass = typeof(ReceivedDamageModifierEffect);
			ReceivedDamageModifierEffectData aData = receivedDamageModifierEffectData;
			receivedDamageEffect.Init(aData);
		}
		yield break;
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		base.ManagePowerDone(a_IsPowerCanceled);
		// MagicLoop was started in UnleashPower, so it is stopped here whether the power ended or
		// was canceled.
		MonoSingleton<FrimaEngine.AudioManager>.Instance.StopSound("MagicLoop", 2f);
		base.OnPowerDone();
	}
}

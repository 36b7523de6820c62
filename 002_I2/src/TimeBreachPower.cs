/*
 * Casts time breach. It puts a clock FX on the caster and plays an appear sound. After a delay, it
 * paralyzes every targetable enemy for the power duration. Near the end it dissolves the clock.
 * The FX and the sound are tracked in fields so that either Dissolve or ManagePowerDone can
 * release them, and nulling them after release keeps them from being released twice.
 * ManagePowerDone also stops the coroutines, so a canceled power does not paralyze or dissolve
 * later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;

public class TimeBreachPower : Power
{
	/// <summary>
	/// This is subtracted from the duration to time the dissolve. Example: with a 10-second
	/// duration, the coroutine waits 4.5 seconds after paralysis, so the dissolve starts 7.5
	/// seconds after unleash with the default 3-second delay.
	/// </summary>
	private const float WAIT_DELAY_BEFORE_STOP = 5.5f;

	private TimeBreachData mTypedPowerData;

	private List<CharacterController> m_Enemies;

	private GameObject m_Fx;

	private AudioSource m_AppearSfx;

	public TimeBreachPower()
	{
	}

	public override void Cast()
	{
		this.mTypedPowerData = (PowerUtil.GetPowerData(EPower.TIME_BREACH) as TimeBreachData);
		base.SetPowerData(this.mTypedPowerData);
		this.mCaster.CastPower(EPower.TIME_BREACH, new Action(this.UnleashPower), null);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();
		base.StartCoroutine(this.TimeBreach());
	}

	private IEnumerator TimeBreach()
	{
		this.m_Fx = MonoSingleton<FXManager>.Instance.PlayFX(this.mTypedPowerData.m_TimeFX, Vector3.zero, Vector3.zero, 0f, "Power", -1f, false).gameObject;
		// The FX is spawned at the origin, then parented to the caster and zeroed locally so it
		// sits on the caster.
		this.m_Fx.transform.parent = this.mCaster.transform;
		this.m_Fx.transform.localPosition = Vector3.zero;
		this.m_AppearSfx = MonoSingleton<GameAudioManager>.Instance.Play2DSound(this.mTypedPowerData.m_AppearSfxLinkage, 1f);
		yield return new WaitForSeconds(this.mTypedPowerData.m_DelayBeforeStop);
		this.m_Enemies = CombatEnemyUtil.GetTargetableEnemyList();
		// The foreach casts each list element to EnemyController, so a list element of another
		// type throws here.
		foreach (EnemyController enemy in this.m_Enemies)
		{
			// The paralysis is applied even to dead enemies if AddStatusEffect returns an effect.
			// Only the slow FX below checks for death.
			ParalyzedEffect effect = enemy.AddStatusEffect<ParalyzedEffect>(false);
			if (effect != null)
			{
				StatusEffectData aData = new StatusEffectData();
				aData.m_Duration = base.GetDuration();
				aData.m_StatusClass = typeof(ParalyzedEffect);
				effect.Init(aData);
			}
			if (!enemy.IsDead())
			{
				// The slow FX starts fading two seconds before the duration ends.
				MonoSingleton<FXManager>.Instance.PlayFX(this.mTypedPowerData.m_SlowFX, enemy.transform.position, Vector3.zero, base.GetDuration(), "Power", base.GetDuration() - 2f, false);
			}
		}
		yield return new WaitForSeconds(base.GetDuration() - TimeBreachPower.WAIT_DELAY_BEFORE_STOP);
		// It is started by name, so StopAllCoroutines in ManagePowerDone can also stop it.
		base.StartCoroutine("Dissolve");
		yield break;
	}

	private IEnumerator Dissolve()
	{
		// Emitters stop first, and the object is pooled only after half a second, so the particles
		// already alive can play out.
		MonoSingleton<FXManager>.Instance.StopParticleEmitters(this.m_Fx);
		float time = 0f;
		while (time < 0.5f)
		{
			time += Time.deltaTime;
			yield return 0;
		}
		if (this.m_AppearSfx != null)
		{
			this.m_AppearSfx.Stop();
			this.m_AppearSfx = null;
		}
		MonoSingleton<FXManager>.Instance.AddToPool(this.m_Fx, "Power");
		this.m_Fx = null;
		yield break;
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		base.ManagePowerDone(a_IsPowerCanceled);
		base.StopAllCoroutines();
		if (this.m_AppearSfx != null)
		{
			this.m_AppearSfx.Stop();
			this.m_AppearSfx = null;
		}
		if (this.m_Fx != null)
		{
			MonoSingleton<FXManager>.Instance.AddToPool(this.m_Fx, "Power");
			this.m_Fx = null;
		}
		base.OnPowerDone();
	}
}

/*
 * Runs the Force Field power. UnleashPower works out how many hits to block, starts a sound
 * attached to the caster, attaches the shield effect and adds a ShieldEffect status with that hit
 * count and the power duration. If the caster's shield is destroyed, the effect is hidden and
 * PowerActivationManager is asked to end the power. ManagePowerDone unsubscribes and stops
 * coroutines. It then pools the shield and stops the sound immediately when cancelled, or
 * otherwise fades them out through DelayFXDeath.
 */
using System.Collections;
using UnityEngine;

using FrimaEngine;

public class ForceFieldPower : Power
{
	//----------
	// Constants
	//----------
	private const string POWER_SOUND_NAME = "Power_ForceField";
	private const float FADE_DURATION = 4.0f;

	//----------
	// Variables
	//----------
	private ForceFieldData mTypedPowerData;
	private GameObject mShieldGO;
	private AudioSource mAudioSource;
	/// <summary>
	/// Holds the value from PowerUtil.GetEffect, so it is a float even though the data's count is
	/// an int.
	/// </summary>
	private float mAmountOfAttackToBlock;

	//----------
	// Functions
	//----------

	public override void Cast()
	{
		mTypedPowerData = PowerUtil.GetPowerData(EPower.FORCE_FIELD) as ForceFieldData;
		SetPowerData(mTypedPowerData);
		mCaster.CastPower(EPower.FORCE_FIELD, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();

		mAmountOfAttackToBlock = PowerUtil.GetEffect(mTypedPowerData.m_AmountOfAttackToBlock,
													  mTypedPowerData.PowerColor);

		mAudioSource = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(POWER_SOUND_NAME,
																					  mCaster.transform);

		mShieldGO = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_FX_ForceField,
														  mCaster.gameObject.transform.position,
														  mCaster.gameObject.transform.position,
														  0,
														  "Power").gameObject;
		mShieldGO.transform.parent = mCaster.transform;

		ShieldEffect shieldEffect = mCaster.AddStatusEffect<ShieldEffect>();
		ShieldStatusEffectData data = new ShieldStatusEffectData();
		data.m_Duration = GetDuration();
		data.m_StatusClass = typeof(ShieldEffect);
		data.m_AmountOfHitToShield = mAmountOfAttackToBlock;

		shieldEffect.Init(data);
		mCaster.ShieldDestroyed += OnShieldDestroyed;
	}

	private void OnShieldDestroyed()
	{
		// The shield is only hidden here; it is pooled later by ManagePowerDone or DelayFXDeath.
		mShieldGO.SetActive(false);
		MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mTypedPowerData.PowerID);
	}

	private IEnumerator DelayFXDeath()
	{
		MonoSingleton<FXManager>.Instance.StopParticleEmitters(mShieldGO);
		// The volume drops 0.5 per second over 4 s. For example, a volume of 1 reaches 0 after 2 s
		// and the last 2 s are silent.
		float timer = FADE_DURATION;
		while (timer > 0)
		{
			timer -= Time.deltaTime;
			mAudioSource.volume -= Time.deltaTime * 0.5f;
			yield return null;
		}
		mAudioSource.Stop();
		MonoSingleton<FXManager>.Instance.AddToPool(mShieldGO, "Power");
		OnPowerDone();
	}

	override protected void ManagePowerDone(bool a_IsPowerCanceled)
	{
		base.ManagePowerDone(a_IsPowerCanceled);
		mCaster.ShieldDestroyed -= OnShieldDestroyed;
		// Stops any running DelayFXDeath before the branches below, so only one fade or pooling
		// path runs.
		StopAllCoroutines();
		if (a_IsPowerCanceled == true)
		{
			if (mAudioSource != null)
			{
				mAudioSource.Stop();
				// Cleared so the cancelled path stops this source only once.
				mAudioSource = null;
			}

			MonoSingleton<FXManager>.Instance.AddToPool(mShieldGO, "Power");
			OnPowerDone();
		}
		else
		{
			StartCoroutine(DelayFXDeath());
		}
	}
}

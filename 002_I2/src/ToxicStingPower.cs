/*
 * Casts toxic sting. It exposes the caster and the typed data so the ToxicSting component on its
 * spawned FX can initialise from this power. UnleashPower spawns the scorpion FX and an activation
 * FX that follows the caster, plus a looping sound. ManagePowerDone stops the sound and tells the
 * scorpion component to release its spawn FX.
 */
using System;
using FrimaEngine;
using UnityEngine;

public class ToxicStingPower : Power
{
	private ToxicStingData mTypedPowerData;

	private GameObject mToxicStingFX;

	private GameObject mActivateFX;

	public CharacterController Caster
	{
		get
		{
			return this.mCaster;
		}
	}

	public ToxicStingData TypedPowerData
	{
		get
		{
			return this.mTypedPowerData;
		}
	}

	public ToxicStingPower()
	{
	}

	public override void Cast()
	{
		// The typed data must be set before unleash, because ToxicSting.Init reads it through
		// TypedPowerData.
		this.mTypedPowerData = (PowerUtil.GetPowerData(EPower.TOXIC_STING) as ToxicStingData);
		base.SetPowerData(this.mTypedPowerData);
		this.mCaster.CastPower(EPower.TOXIC_STING, new Action(this.UnleashPower), null);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();
		MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound("MagicLoop07", 1f, 0f, 0f);
		// The scorpion object lives for the duration plus the particle fade wait, and starts
		// fading at the duration.
		this.mToxicStingFX = MonoSingleton<FXManager>.Instance.PlayFX(this.mTypedPowerData.ToxicSting, this.mCaster.transform.position, Vector3.forward, base.GetDuration() + this.mTypedPowerData.m_WaitingTimeFadeParticules, "Power", base.GetDuration(), false).gameObject;
		this.mToxicStingFX.gameObject.GetComponent<ToxicSting>().Init(this);
		this.mActivateFX = MonoSingleton<FXManager>.Instance.PlayFX(this.mTypedPowerData.ActivateFX, this.mCaster.transform.position, Vector3.forward, base.GetDuration() + this.mTypedPowerData.m_WaitingTimeFadeParticules, "Power", base.GetDuration(), false).gameObject;
		// Parenting keeps the activation FX on the caster while it moves.
		this.mActivateFX.transform.SetParent(this.mCaster.transform);
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		base.ManagePowerDone(a_IsPowerCanceled);
		MonoSingleton<FrimaEngine.AudioManager>.Instance.StopSound("MagicLoop07");
		// This relies on mToxicStingFX having been set in UnleashPower.
		this.mToxicStingFX.gameObject.GetComponent<ToxicSting>().OnPowerDeactivated();
		base.OnPowerDone();
	}
}

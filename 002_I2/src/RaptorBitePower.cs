/*
 * Runs the Raptor Bite power. Cast loads the typed data and hands UnleashPower to the caster as
 * its callback. UnleashPower starts a looping sound and spawns the activation effect at the caster
 * for the power's duration, then passes itself, the data and the caster to that effect's
 * RaptorBite component. When the power ends, ManagePowerDone hides the traps and fades the loop
 * out.
 */
using FrimaEngine;
using UnityEngine;

public class RaptorBitePower : Power
{
	public const float ACTIVATION_DELAY = 1f;

	private RaptorBiteData mTypedPowerData;

	private GameObject m_ActivationFX;

	public override void Cast()
	{
		mTypedPowerData = PowerUtil.GetPowerData(EPower.RAPTOR_BITE) as RaptorBiteData;
		SetPowerData(mTypedPowerData);
		mCaster.CastPower(EPower.RAPTOR_BITE, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();
		MonoSingleton<AudioManager>.Instance.PlaySound("RaptorBite_loop");
		m_ActivationFX = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_ActivateFX, mCaster.transform.position, Vector3.zero, GetDuration(), "Power").gameObject;
		m_ActivationFX.GetComponent<RaptorBite>().Init(this, mTypedPowerData, mCaster);
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		base.ManagePowerDone(a_IsPowerCanceled);
		// m_ActivationFX is assigned only in UnleashPower, so this end handling needs the power to
		// have been unleashed first.
		m_ActivationFX.GetComponent<RaptorBite>().ShowTraps(false);
		// The second argument fades the loop out over three seconds instead of cutting it.
		MonoSingleton<AudioManager>.Instance.StopSound("RaptorBite_loop", 3f);
		OnPowerDone();
	}
}

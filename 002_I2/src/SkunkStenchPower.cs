/*
 * Cast loads the skunk-stench data, registers it and has the caster cast with UnleashPower as the
 * callback. Unleashing runs the base step and immediately asks PowerActivationManager to end the
 * power by its id.
 */
using System; // Action
using UnityEngine;

public class SkunkStenchPower : Power
{
	SkunkStenchData	mTypedPowerData;

	public override void Cast()
	{
		mTypedPowerData = PowerUtil.GetPowerData(EPower.SKUNK_STENCH) as SkunkStenchData;
		SetPowerData(mTypedPowerData);
		mCaster.CastPower(EPower.SKUNK_STENCH, new Action(UnleashPower));
	}

	public override void	UnleashPower()
	{
		base.UnleashPower();
		FrimaEngine.MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mTypedPowerData.PowerID);
	}

	protected override void	ManagePowerDone(bool a_IsPowerCanceled)
	{
		base.ManagePowerDone(a_IsPowerCanceled);
		OnPowerDone();
	}
}

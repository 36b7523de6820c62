/*
 * Rock Ripper has no effect logic of its own here. After the base unleash, it immediately forces
 * itself done through PowerActivationManager using its PowerID. ManagePowerDone then adds
 * OnPowerDone after the base end handling.
 */
using FrimaEngine;
using UnityEngine;

public class RockRipperPower : Power
{
	private RockRipperData mTypedPowerData;

	public override void Cast()
	{
		mTypedPowerData = PowerUtil.GetPowerData(EPower.ROCK_RIPPER) as RockRipperData;
		SetPowerData(mTypedPowerData);
		mCaster.CastPower(EPower.ROCK_RIPPER, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();
		MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mTypedPowerData.PowerID);
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		base.ManagePowerDone(a_IsPowerCanceled);
		OnPowerDone();
	}
}

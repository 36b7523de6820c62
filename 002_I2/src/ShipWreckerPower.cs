/*
 * Cast loads the ship-wrecker data, registers it and asks the caster to cast, passing UnleashPower
 * as the callback. Unleashing runs the base step and immediately asks PowerActivationManager to
 * end the power by its id.
 */
using System; // Action
using UnityEngine;

public class ShipWreckerPower : Power
{
	ShipWreckerData	mTypedPowerData;

	public override void Cast()
	{
		mTypedPowerData = PowerUtil.GetPowerData(EPower.SHIP_WRECKER) as ShipWreckerData;
		SetPowerData(mTypedPowerData);
		mCaster.CastPower(EPower.SHIP_WRECKER, new Action(UnleashPower));
	}

	public override void	UnleashPower()
	{
		base.UnleashPower();
		FrimaEngine.MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mTypedPowerData.PowerID);
	}

	protected override void	ManagePowerDone(bool a_IsPowerCanceled)
	{
		base.ManagePowerDone(a_IsPowerCanceled);
		base.OnPowerDone();
	}
}

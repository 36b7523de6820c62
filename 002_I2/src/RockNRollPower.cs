/*
 * Cast loads the data and queues UnleashPower on the caster. UnleashPower runs the base behaviour
 * and at once asks PowerActivationManager to force the power done by its ID. ManagePowerDone only
 * adds the done notification to the base end handling.
 */
using FrimaEngine;
using UnityEngine;

public class RockNRollPower : Power
{
	private RockNRollData mTypedPowerData;

	public override void Cast()
	{
		mTypedPowerData = PowerUtil.GetPowerData(EPower.ROCK_N_ROLL) as RockNRollData;
		SetPowerData(mTypedPowerData);
		mCaster.CastPower(EPower.ROCK_N_ROLL, UnleashPower);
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

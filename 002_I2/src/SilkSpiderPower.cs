/*
 * Cast loads the silk-spider data, registers it and has the caster cast, with UnleashPower as the
 * callback. Unleashing immediately asks PowerActivationManager to end the power. When it ends,
 * every coroutine on this component is stopped before completion is signalled.
 */
using System; // Action
using UnityEngine;

public class SilkSpiderPower : Power
{
	SilkSpiderData		mTypedPowerData;

	public override void Cast()
	{
		mTypedPowerData = PowerUtil.GetPowerData(EPower.SILK_SPIDER) as SilkSpiderData;
		SetPowerData(mTypedPowerData);
		mCaster.CastPower(EPower.SILK_SPIDER, new Action(UnleashPower));
	}

	public override void	UnleashPower()
	{
		base.UnleashPower();
		FrimaEngine.MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mTypedPowerData.PowerID);
	}

	protected override void	ManagePowerDone(bool a_IsPowerCanceled)
	{
		base.ManagePowerDone(a_IsPowerCanceled);
		base.StopAllCoroutines();
		base.OnPowerDone();
	}
}

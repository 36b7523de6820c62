/*
 * A power with no effect of its own. Once unleashed, it subscribes through the base class and
 * immediately asks the activation manager to end it. It destroys the component in ManagePowerDone
 * when a matching done or cancel event arrives.
 */
using UnityEngine;

using FrimaEngine;

public class PowerOfUnitedKnightsPower : Power 
{
    private PowerOfUnitedKnightsData mTypedPowerData;

	public override void Cast() {
        mTypedPowerData = PowerUtil.GetPowerData(EPower.POWER_OF_UNITED_KNIGHTS) as PowerOfUnitedKnightsData;
        SetPowerData(mTypedPowerData);

		mCaster.CastPower(EPower.POWER_OF_UNITED_KNIGHTS, UnleashPower);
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

/*
 * Fireflies has no data of its own, and the power finishes as soon as it is unleashed, after the
 * base Power unleash logic.
 */
using UnityEngine;
using FrimaEngine;

public class FirefliesData : PowerData
{}


public class FirefliesPower : Power
{
    private FirefliesData mTypedPowerData;

    public override void Cast()
    {
        mTypedPowerData = PowerUtil.GetPowerData(EPower.FIREFLIES) as FirefliesData;
        SetPowerData(mTypedPowerData);
        mCaster.CastPower(EPower.FIREFLIES, UnleashPower);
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

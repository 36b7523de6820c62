/*
 * Power that loads its data and casts, then on unleash immediately asks PowerActivationManager to
 * finish it. ManagePowerDone runs the base handling and then OnPowerDone.
 */
using UnityEngine;
using FrimaEngine;

public class PinballMagicianPower : Power
{
    #region Fields
    PinballMagicianData mTypedPowerData;
    #endregion
    public override void Cast()
    {
        mTypedPowerData = PowerUtil.GetPowerData(EPower.PINBALL_MAGICIAN) as PinballMagicianData;
        SetPowerData(mTypedPowerData);

        mCaster.CastPower(EPower.PINBALL_MAGICIAN, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        // Ends the power right after base.UnleashPower, using the PowerID from the data.
        MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mTypedPowerData.PowerID);
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.ManagePowerDone(a_IsPowerCanceled);

        OnPowerDone();
    }

}

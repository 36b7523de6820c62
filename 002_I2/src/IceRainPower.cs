/*
 * Casts the ice rain power with no jump callback. UnleashPower runs the base behavior, then asks
 * PowerActivationManager to force this power done by its PowerID. ManagePowerDone chains the base
 * handling into OnPowerDone.
 */
using UnityEngine;
using FrimaEngine;

public class IceRainData : PowerData
{

}

public class IceRainPower : Power {
	private IceRainData mTypedPowerData;
	
	public IceRainPower() : base() {}
	
	public override void Cast()
	{
        mTypedPowerData = PowerUtil.GetPowerData(EPower.ICE_RAIN) as IceRainData;
		SetPowerData(mTypedPowerData);
		
		mCaster.CastPower(EPower.ICE_RAIN, UnleashPower, null);
	}
	
	public override void UnleashPower()
	{
		base.UnleashPower();

		MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mTypedPowerData.PowerID);
	}
	
	protected override void ManagePowerDone(bool a_IsPowerCanceled = false)
	{
		base.ManagePowerDone(a_IsPowerCanceled);
		OnPowerDone();
	}
}

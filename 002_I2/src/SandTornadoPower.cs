/*
 * Takes the sand tornado data and casts through the caster. When unleashed, it forces its own
 * completion right away, and on completion it only calls OnPowerDone after the base cleanup.
 */
using UnityEngine;
using FrimaEngine;

public class SandTornadoPower : Power
{	
	private SandTornadoData mTypedPowerData;
	
	public SandTornadoPower():base()
	{
	}
	
	public override void Cast()
	{
		mTypedPowerData = PowerUtil.GetPowerData(EPower.SAND_TORNADO) as SandTornadoData;
		SetPowerData(mTypedPowerData);
		mCaster.CastPower(EPower.SAND_TORNADO, UnleashPower);
    }
	
	public override void UnleashPower()
	{
		base.UnleashPower();
		PowerActivationManager.Instance.ForcePowerDone(mTypedPowerData.PowerID);
	}
	
	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		base.ManagePowerDone(a_IsPowerCanceled);
		OnPowerDone();
	}
}

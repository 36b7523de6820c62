/*
 * Casts through the caster and, on unleash, at once asks the activation manager to end the power;
 * ManagePowerDone then calls OnPowerDone without applying any effect of its own.
 */
using UnityEngine;
using FrimaEngine;

public class BrocoliTornadoPower : Power
{
	BrocoliTornadoData mTypedPowerData;
	
	public override void Cast()
	{
		mTypedPowerData = PowerUtil.GetPowerData(EPower.BROCOLI_TORNADO) as BrocoliTornadoData;
		SetPowerData(mTypedPowerData);
		
		mCaster.CastPower(EPower.BROCOLI_TORNADO, UnleashPower);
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

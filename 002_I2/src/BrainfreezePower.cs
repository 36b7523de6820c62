/*
 * Casts through the caster and, when unleashed, immediately asks the activation manager to end the
 * power; ManagePowerDone then finishes it with no effect of its own.
 */
using UnityEngine;
using FrimaEngine;

public class BrainfreezePower : Power
{
	BrainfreezeData mTypedPowerData;
	
	public override void Cast()
	{
		mTypedPowerData = PowerUtil.GetPowerData(EPower.BRAINFREEZE) as BrainfreezeData;
		SetPowerData(mTypedPowerData);
		
		mCaster.CastPower(EPower.BRAINFREEZE, UnleashPower);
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

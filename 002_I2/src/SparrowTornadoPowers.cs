/*
 * Defines a power with no data fields of its own. Cast loads its SparrowTornadoData and has the
 * caster play the cast with UnleashPower as the callback. UnleashPower runs the base unleash, then
 * asks the PowerActivationManager to force this power done by its ID. ManagePowerDone ends by
 * calling OnPowerDone.
 */
using UnityEngine;
using FrimaEngine;

public class SparrowTornadoData : PowerData
{
    public SparrowTornadoData()
    {
    }
}

public class SparrowTornadoPower : Power
{
    private SparrowTornadoData mTypedPowerData;
    
    public SparrowTornadoPower()
    {
    }

	public override void Cast()
	{
        mTypedPowerData = PowerUtil.GetPowerData(EPower.SPARROW_TORNADO) as SparrowTornadoData;  
        SetPowerData(mTypedPowerData);
        mCaster.CastPower(EPower.SPARROW_TORNADO, UnleashPower);
	}
	
	public override void UnleashPower()
	{
        base.UnleashPower();
        
        // Force done for future reset
        MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mTypedPowerData.PowerID);
	}
    
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.ManagePowerDone(a_IsPowerCanceled);
        
        
        OnPowerDone();
    }
}

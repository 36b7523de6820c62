/*
 * Defines a power with no data fields of its own. Cast loads its SourStrikeData and has the caster
 * play the cast with UnleashPower as the callback. UnleashPower runs the base unleash, then asks
 * the PowerActivationManager to force this power done by its ID. ManagePowerDone then calls
 * OnPowerDone.
 */
using UnityEngine;
using FrimaEngine;

public class SourStrikeData : PowerData
{
    public SourStrikeData()
    {
    }
}

public class SourStrikePower : Power
{
    private SourStrikeData mTypedPowerData;
    
    public SourStrikePower()
    {
    }

	public override void Cast()
	{
        mTypedPowerData = PowerUtil.GetPowerData(EPower.SOUR_STRIKE) as SourStrikeData;  
        SetPowerData(mTypedPowerData);
        mCaster.CastPower(EPower.SOUR_STRIKE, UnleashPower);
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

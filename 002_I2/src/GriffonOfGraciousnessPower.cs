/*
 * Casts through the caster and, on unleash, immediately asks PowerActivationManager to force this
 * power done by its PowerID; ManagePowerDone then reports completion. The data class adds no
 * fields.
 */
using UnityEngine;
using FrimaEngine;

public class GriffonOfGraciousnessData : PowerData 
{
}

public class GriffonOfGraciousnessPower : Power {

	#region Fields
	private GriffonOfGraciousnessData mTypedPowerData;

	#endregion


	public override void Cast()
	{
		mTypedPowerData = PowerUtil.GetPowerData(EPower.GRIFFON_OF_GRACIOUSNESS) as GriffonOfGraciousnessData;
		SetPowerData(mTypedPowerData);
		mCaster.CastPower(EPower.GRIFFON_OF_GRACIOUSNESS, UnleashPower);
	}

	public override void UnleashPower() 
	{
        base.UnleashPower();
		MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mTypedPowerData.PowerID);
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled){
        base.ManagePowerDone(a_IsPowerCanceled);
        OnPowerDone();
	}
}

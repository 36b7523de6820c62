/*
 * Goes through the usual Cast and unleash steps, then ends at once by forcing the power done
 * through its PowerID, with no gameplay effect applied in between.
 */
using UnityEngine;

public class AllUnreleasedPowerPower : Power
{
	private AllUnreleasedPowerData mTypedPowerData = null;
	
	public override void Cast()
	{
		mTypedPowerData = PowerUtil.GetPowerData( EPower.ALL_UNRELEASED_POWER ) as AllUnreleasedPowerData;
		
		SetPowerData( mTypedPowerData );

		mCaster.CastPower(EPower.ALL_UNRELEASED_POWER, UnleashPower );
	}

	public override void UnleashPower()
	{
		base.UnleashPower();
		PowerActivationManager.Instance.ForcePowerDone( mTypedPowerData.PowerID );
	}

	protected override  void ManagePowerDone( bool a_IsPowerCanceled )
	{
		base.ManagePowerDone (a_IsPowerCanceled);
		OnPowerDone();
	}
}

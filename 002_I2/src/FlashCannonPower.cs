/*
 * Casts the flash cannon. Cast loads FlashCannonData and passes UnleashPower to the caster.
 * UnleashPower immediately asks PowerActivationManager to end the power, and ManagePowerDone then
 * completes it with OnPowerDone.
 */
using FrimaEngine;

public class FlashCannonPower : Power
{
	//----------
	// Variables
	//----------
	private FlashCannonData mTypedPowerData;

	//----------
	// Functions
	//----------
	public override void Cast()
	{
		mTypedPowerData = PowerUtil.GetPowerData(EPower.FLASH_CANNON) as FlashCannonData;
		SetPowerData(mTypedPowerData);
		mCaster.CastPower(EPower.FLASH_CANNON, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();
		// The power ends as soon as it is unleashed, so it has no lasting state.
		MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mTypedPowerData.PowerID);
	}

	override protected void ManagePowerDone(bool a_IsPowerCanceled)
	{
		base.ManagePowerDone(a_IsPowerCanceled);

		OnPowerDone();
	}
}

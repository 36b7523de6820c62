/*
 * Casts Hammer Time. Cast loads the power's data and asks the caster to cast, passing UnleashPower
 * as the callback. UnleashPower spawns the hammer effect, hands it the caster and data through
 * Spawn, plays an activation effect, and marks the power done at once, leaving the hammer to run
 * on its own.
 */
using UnityEngine;
using FrimaEngine;

public class HammerTimePower : Power {
	private HammerTimeData mTypedPowerData;

	public override void Cast() {
		mTypedPowerData = PowerUtil.GetPowerData(EPower.HAMMER_TIME) as HammerTimeData;
		SetPowerData(mTypedPowerData);
		mCaster.CastPower(EPower.HAMMER_TIME, UnleashPower);
	}

	public override void UnleashPower() {
		Vector3 hammerPosition = Vector3.zero;
		// Sin(0) is 0 and Cos(0) is 1, so the hammer starts 3 units along +z from the caster, with
		// y left at 0.
		hammerPosition.x = transform.position.x + Mathf.Sin (0) * 3.0f;
		hammerPosition.z = transform.position.z + Mathf.Cos (0) * 3.0f;

		MonoSingleton<AudioManager>.Instance.PlaySound("Power_HammerTime", 1.0f, 0.0f, 0.0f);
		GameObject hammerInstance = MonoSingleton<FXManager>.Instance.PlayFX(
			EFX.HAMMER_TIME_HAMMER,
			hammerPosition,
			Vector3.forward,
			0.0f,
			"Power",
			-1.0f,
			false
		).gameObject;

		hammerInstance.GetComponent<HammerTimeHammer>().Spawn(mCaster, mTypedPowerData);

		// Spawn magic explosion.
		GameObject goMagicEffect = MonoSingleton<FXManager>.Instance.PlayFX(
			EFX.HAMMER_TIME_ACTIVATE,
			transform.position,
			Vector3.forward,
			2.0f,
			"Power",
			-1.0f,
			false
		).gameObject;
		
		goMagicEffect.transform.parent = mCaster.transform.parent;

		OnPowerDone();
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled) {
		base.ManagePowerDone(a_IsPowerCanceled);
		OnPowerDone();
	}
}

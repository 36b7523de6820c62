/*
 * Hawk Holler spawns its first preloaded object as a wave 0.3 units above the caster, aimed at the
 * closest target. It gives the wave the power's duration for its paralysis and marks the power
 * done right away.
 */
using FrimaEngine;

public class HawkHollerPower : Power {
	private HawkHollerData mTypedPowerData;

	public override void Cast() {
		mTypedPowerData = PowerUtil.GetPowerData(EPower.HAWK_HOLLER) as HawkHollerData;
		SetPowerData(mTypedPowerData);
		mCaster.CastPower(EPower.HAWK_HOLLER, UnleashPower);
	}

	public override void UnleashPower() {
		MonoSingleton<GameAudioManager>.Instance.Play2DSound("Power_HawkHoller", 1.0f);
		HawkHollerWave hawkWave = MonoSingleton<FXManager>.Instance.PlayFX(
			mTypedPowerData.ToPreload[0].Object, 
			mCaster.transform.position + new UnityEngine.Vector3(0, 0.3f, 0), 
			CombatEnemyUtil.GetClosestTargetDirection(mCaster), 
			3.0f,
			"Power",
			-1.0f,
			false
		).gameObject.GetComponent<HawkHollerWave>();
		hawkWave.Duration = GetDuration();
		OnPowerDone();
	}
}

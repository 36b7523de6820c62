/*
 * Spawns an aura and two orbiting swords around the caster and gives each sword the caster and
 * data it needs; the swords then move and deal damage on their own. When the done hook runs, the
 * spinning-blades sound is stopped and OnPowerDone is called.
 */
using UnityEngine;
using FrimaEngine;

public class SwordTornadoPower : Power
{
	private GameObject mAura;
	private SwordTornadoSword mLeftSword;
	private SwordTornadoSword mRightSword;
	private SwordTornadoData mTypedPowerData;

	public override void Cast()
	{
		mTypedPowerData = PowerUtil.GetPowerData(EPower.SWORD_TORNADO) as SwordTornadoData;
		SetPowerData(mTypedPowerData);
		mCaster.CastPower(EPower.SWORD_TORNADO, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();
		MonoSingleton<AudioManager>.Instance.PlaySound("Power_SwordTornado", 1f);
		MonoSingleton<AudioManager>.Instance.PlaySound("SwordTornado_SpinningBlades_SFX", transform);
		// The aura is parented to this power's transform so it moves with it; it starts fading at
		// the duration and is removed after the fade wait.
		mAura = MonoSingleton<FXManager>.Instance.PlayFX(EFX.SWORD_TORNADO_ACTIVATE, transform.position, Vector3.forward, GetDuration() + mPowerData.m_WaitingTimeFadeParticules, "Power", GetDuration(), false).gameObject;
		mAura.transform.parent = transform;

		// These spawn points are replaced at once: Init starts SpinGlobal, which runs up to its
		// first yield inside StartCoroutine and places the sword on its 2.5-unit orbit.
		Vector3 leftSwordStartingPos = transform.position + transform.right * 5;
		Vector3 rightSwordStartingPos = transform.position - transform.right * 5;

		GameObject leftSword = MonoSingleton<FXManager>.Instance.PlayFX(EFX.SWORD_TORNADO_SWORD, leftSwordStartingPos, transform.forward, GetDuration() + mPowerData.m_WaitingTimeFadeParticules, "Power", GetDuration(), false).gameObject;
		mLeftSword = leftSword.GetComponent<SwordTornadoSword>();
		mLeftSword.Init(mCaster, mTypedPowerData, 0);

		GameObject rightSword = MonoSingleton<FXManager>.Instance.PlayFX(EFX.SWORD_TORNADO_SWORD, rightSwordStartingPos, transform.forward, GetDuration() + mPowerData.m_WaitingTimeFadeParticules, "Power", GetDuration(), false).gameObject;
		mRightSword = rightSword.GetComponent<SwordTornadoSword>();
		// A start angle of π puts this sword on the opposite side of the orbit from the other one,
		// which starts at 0.
		mRightSword.Init(mCaster, mTypedPowerData, Mathf.PI);
	}
	
	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		// The cancel flag only goes to the base; either way, the blade sound is stopped and
		// OnPowerDone runs.
		base.ManagePowerDone(a_IsPowerCanceled);
		MonoSingleton<AudioManager>.Instance.StopSound("SwordTornado_SpinningBlades_SFX", 2f);
		OnPowerDone();
	}
}

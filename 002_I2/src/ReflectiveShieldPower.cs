/*
 * Casts Reflective Shield on the controlled knight. UnleashPower adds a received-damage modifier
 * status that lasts the power's duration. It then spawns the shield effect, binds its
 * ReflectiveShield to the knight and reports the power done in the same call, leaving the timed
 * status and effect to run out on their own.
 */
using FrimaEngine;
using UnityEngine;

public class ReflectiveShieldPower : Power
{
	private ReflectiveShieldData mTypedPowerData;

	public override void Cast()
	{
		mTypedPowerData = PowerUtil.GetPowerData(EPower.REFLECTIVE_SHIELD) as ReflectiveShieldData;
		SetPowerData(mTypedPowerData);
		mCaster.CastPower(EPower.REFLECTIVE_SHIELD, UnleashPower);
	}

	public override void UnleashPower()
	{
		MonoSingleton<AudioManager>.Instance.PlaySound("Power_ReflectiveShield");
		KnightController controlledKnight = MonoSingleton<CombatManager>.Instance.GetControlledKnight();
		ReceivedDamageModifierEffect receivedDamageModifierEffect = controlledKnight.AddStatusEffect<ReceivedDamageModifierEffect>();
		// AddStatusEffect can return null; then no damage modifier is applied, but the visual
		// shield still spawns.
		if (receivedDamageModifierEffect != null)
		{
			ReceivedDamageModifierEffectData reflectiveShieldData = new ReceivedDamageModifierEffectData();
			// The data value, -0.3 by default, is copied unchanged into DamageReduction.
			reflectiveShieldData.DamageReduction = (float)mTypedPowerData.DamageMultiplier;
			reflectiveShieldData.m_Duration = GetDuration();
			reflectiveShieldData.m_StatusClass = typeof(ReceivedDamageModifierEffect);
			receivedDamageModifierEffect.Init(reflectiveShieldData);
		}
		// The effect lives for the duration plus the particle fade time, and the plain duration is
		// passed as the last argument.
		GameObject gameObject = MonoSingleton<FXManager>.Instance.PlayFX(EFX.REFLECTIVE_SHIELD, Vector3.zero, Vector3.forward, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, "Power", GetDuration()).gameObject;
		gameObject.GetComponentInChildren<ReflectiveShield>().Init(controlledKnight);
		// Done is reported right after setup rather than from a ManagePowerDone override.
		OnPowerDone();
	}
}

/*
 * Implements a one-time revive power. UnleashPower plays a sound and effects, subscribes to the
 * caster's knock-out notification, adds a named death lock, grants a damage bonus and blocks the
 * next knight from spawning. On knock-out, OnKnightGoKo unsubscribes, pools the glow and
 * activation effects, and resurrects the caster with invulnerability and input turned off.
 * DespawnKnight then flattens the knight, RespawnKnight grows it back and restores input, and the
 * power is forced done. ManagePowerDone removes the subscription, the death lock and the spawn
 * block whether or not a revive happened.
 */
using UnityEngine;
using System.Collections;
using FrimaEngine;
using System;

public class PhoenixBlazePower : Power
{
	/// <summary>
	/// Lifetime and fade time in seconds for the switch-knight effect played when the knight
	/// shrinks and grows.
	/// </summary>
	private const float SPAWN_FX_LIFETIME = 5.0f;
	private const float SPAWN_FX_FADE_TIME = 2.0f;

	/// <summary>
	/// Lifetime and fade time in seconds for the revive effect.
	/// </summary>
	private const float PHOENIX_FX_LIFETIME = 3.0f;
	private const float PHOENIX_FADE_TIME = 1.0f;

    /// <summary>
    /// Name of the death lock, added in UnleashPower and removed in ManagePowerDone.
    /// </summary>
    private const string LOCK_NAME = "PhoenixBlazeLock";

    PhoenixBlazeData mTypedPowerData;
	GameObject mWeaponGlowFX;
	GameObject mActivationFX;

	public override void Cast ()
	{
		mTypedPowerData = PowerUtil.GetPowerData(EPower.PHOENIX_BLAZE) as PhoenixBlazeData;

		SetPowerData (mTypedPowerData);
        mCaster.CastPower(EPower.PHOENIX_BLAZE, UnleashPower);
	}

	public override void UnleashPower ()
	{
		base.UnleashPower ();

        MonoSingleton<AudioManager>.Instance.PlaySound("Power_PhoenixBlaze", mCaster.transform, 1.0f);
		// The handler is removed both in OnKnightGoKo and in ManagePowerDone, so the revive fires
		// at most once per cast. Removing a handler that is not subscribed from a C# event does
		// nothing.
		mCaster.OnGoKoNotification += OnKnightGoKo;

		// The activation and glow effects both live for the power duration plus the fade wait.
		float spawnFXDuration = GetDuration () + mTypedPowerData.m_WaitingTimeFadeParticules;
		mActivationFX = MonoSingleton<FXManager>.Instance.PlayFX (mTypedPowerData.m_FXActivate, mCaster.transform.position, mCaster.transform.forward, spawnFXDuration, "Power", GetDuration ()).gameObject;
		// Parented to the root bone so the activation effect follows the knight.
		mActivationFX.transform.parent = mCaster.GetRootBone ();

        // Registered under LOCK_NAME so ManagePowerDone can remove this same lock.
        mCaster.AddDeathLock(LOCK_NAME); 

        switch (mCaster.GetKnightType())
        {
            case EKnightType.Clay:
                mWeaponGlowFX = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_FXClaySwordGlow, mCaster.GetWeaponBone().position, mCaster.GetWeaponBone().up, spawnFXDuration, "Power", GetDuration()).gameObject;
                break;
            case EKnightType.Aaron:
                mWeaponGlowFX = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_FXAaronSwordGlow, mCaster.GetWeaponBone().position, mCaster.GetWeaponBone().up, spawnFXDuration, "Power", GetDuration()).gameObject;
                break;
            case EKnightType.Axl:
                mWeaponGlowFX = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_FXAxlSwordGlow, mCaster.GetWeaponBone().position, mCaster.GetWeaponBone().up, spawnFXDuration, "Power", GetDuration()).gameObject;
                break;
            case EKnightType.Macy:
                mWeaponGlowFX = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_FXClaySwordGlow, mCaster.GetWeaponBone().position, mCaster.GetWeaponBone().up, spawnFXDuration, "Power", GetDuration()).gameObject;
                break;
            case EKnightType.Lance:
                mWeaponGlowFX = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_FXClaySwordGlow, mCaster.GetWeaponBone().position, mCaster.GetWeaponBone().up, spawnFXDuration, "Power", GetDuration()).gameObject;
                break;
            // A knight type with no case logs a message and uses the m_FXClaySwordGlow resource.
            default:
                Debug.Log("Used Default FX. Investigate!");
                mWeaponGlowFX = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_FXClaySwordGlow, mCaster.GetWeaponBone().position, mCaster.GetWeaponBone().up, spawnFXDuration, "Power", GetDuration()).gameObject;
                break;
        }
		// Reparents the glow to the weapon bone and clears its local rotation so it lines up with
		// the bone.
		mWeaponGlowFX.transform.parent = mCaster.GetWeaponBone();
		mWeaponGlowFX.transform.localRotation = Quaternion.Euler (Vector3.zero);

		// The bonus lasts the power duration, with multiplier m_DamageBoost (0.15 by default) and
		// flat damage m_FlatBaseDmg (25 by default).
		DamageDealtModifier t_Effect = mCaster.AddStatusEffect<DamageDealtModifier> (false);
		if (t_Effect != null)
		{
			DamageDealtModifierEffectData t_Data = new DamageDealtModifierEffectData();
			t_Data.DamageMultiplier = mTypedPowerData.m_DamageBoost;
            t_Data.m_FlatDamage = mTypedPowerData.m_FlatBaseDmg;
            t_Data.m_Duration = GetDuration();
			t_Effect.Init(t_Data);
		}

		// Set back to true in ManagePowerDone.
		MonoSingleton<CombatManager>.Instance.CanSpawnNextKnight = false;
	}

	private void OnKnightGoKo (KnightController aKnightController)
	{
		// Unsubscribes first so a second knock-out during the revive does not start it again.
		mCaster.OnGoKoNotification -= OnKnightGoKo;
		MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_FXRevive, mCaster.transform.position, Vector3.zero, PHOENIX_FX_LIFETIME, "Power", PHOENIX_FADE_TIME);
        MonoSingleton<FXManager>.Instance.AddToPool(mWeaponGlowFX, "Power");
        MonoSingleton<FXManager>.Instance.AddToPool(mActivationFX, "Power");
		// Resurrects with m_ResurectHealthPerc, 0.3 by default, then makes the knight invulnerable
		// for m_GlowDuration seconds.
		mCaster.Resurect (mTypedPowerData.m_ResurectHealthPerc);
		mCaster.SetInvulnerable (mTypedPowerData.m_GlowDuration);
		// Input stays off until RespawnKnight finishes.
		mCaster.IsListeningInput = false;
		StartCoroutine (DespawnKnight ());
	}
	private IEnumerator DespawnKnight ()
	{
        Transform knightTransform = mCaster.gameObject.transform;
        MonoSingleton<FXManager>.Instance.PlayFX(mCaster.GetKnightData().m_SwitchKnightFX, mCaster.transform.position, Vector3.zero, SPAWN_FX_LIFETIME, "CombatSpecific", SPAWN_FX_FADE_TIME);

        // Only x and z shrink while y stays 1. With m_ShrinkSpeed 3.333 at 60 fps each frame
        // removes about 0.056, so the shrink takes about 18 frames.
        Single newScale = 1.0f;
		// The last scale written can still be slightly above zero, and RespawnKnight starts again
		// from 0.
		while (newScale > 0f)
		{
            knightTransform.localScale = new Vector3(newScale, 1.0f, newScale);
            newScale -= Time.deltaTime * mTypedPowerData.m_ShrinkSpeed;

			yield return null;
		}
		StartCoroutine (RespawnKnight ());
	}
	private IEnumerator RespawnKnight ()
	{
        Transform knightTransform = mCaster.gameObject.transform;
        MonoSingleton<FXManager>.Instance.PlayFX(mCaster.GetKnightData().m_SwitchKnightFX, mCaster.transform.position, Vector3.zero, SPAWN_FX_LIFETIME, "CombatSpecific", SPAWN_FX_FADE_TIME);

        Single newScale = 0.0f;
		while (newScale < 1f)
		{
            knightTransform.localScale = new Vector3(newScale, 1.0f, newScale);
            newScale += Time.deltaTime * mTypedPowerData.m_ShrinkSpeed;

			yield return null;
		}

		// The loop's last written value is below 1, so the scale is set to exactly one here.
		knightTransform.localScale = Vector3.one;
		mCaster.IsListeningInput = true;

		// Ends the power as soon as the knight is back at full size instead of waiting for the
		// duration.
		MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone (EPower.PHOENIX_BLAZE);
	}

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.ManagePowerDone(a_IsPowerCanceled);
        // This cleanup also covers a power that ends without any knock-out.
        mCaster.OnGoKoNotification -= OnKnightGoKo;
        mCaster.RemoveDeathLock(LOCK_NAME);
        MonoSingleton<CombatManager>.Instance.CanSpawnNextKnight = true;
        MonoSingleton<AudioManager>.Instance.StopSound("Power_PhoenixBlaze", 2.0f);

        OnPowerDone();
    }
}

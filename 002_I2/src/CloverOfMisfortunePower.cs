/*
 * Runs a timed self-buff on the caster. Casting loads the clover data, and once the caster calls
 * back into UnleashPower it plays the rise and ambient sounds, attaches three status effects and
 * plays a rising effect that follows the caster. While active, each enemy hit plays a sound and an
 * impact effect. At most once per UI cooldown window, a hit also sends one flying UI particle from
 * the hit enemy toward each power slot, and each particle explodes on arrival. On end, the hit
 * subscription and cooldown are dropped: a cancel stops the ambient sound and finishes at once,
 * while a normal end fades it and waits before reporting done.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using FrimaEngine;

public class CloverOfMisfortunePower : Power 
{
	#region Clover of Misfortune Power
	/// <summary>
	/// The cooldown coroutine is started and stopped by this name, because Unity's string-based
	/// StopCoroutine only affects instances started with the same string.
	/// </summary>
	private const string DO_FX_COOLING_DOWN = "DoFxCoolingDown";

	private CloverOfMisfortuneData m_TypedPowerData;
	private List <CombatPowerUI> m_PowerUIList; 
	/// <summary>
	/// True from a UI burst until DoFxCoolingDown has counted m_FxUICooldown seconds, and it blocks
	/// further bursts during that time.
	/// </summary>
	private bool m_IsFxCoolingDown;

	public override void Cast()
	{
		m_TypedPowerData = PowerUtil.GetPowerData (EPower.CLOVER_OF_MISFORTUNE) as CloverOfMisfortuneData;
		SetPowerData (m_TypedPowerData);
		// UnleashPower is handed to the caster as a callback, so the effects begin when the caster
		// triggers it, not during Cast.
		mCaster.CastPower (m_TypedPowerData.PowerID, UnleashPower);
	}
	
	public override void UnleashPower ()
	{
		base.UnleashPower ();

		MonoSingleton<AudioManager>.Instance.PlaySound (m_TypedPowerData.m_SFX_Rise_Linkage);
		// The ambient sound is started, paused at once with no fade, then unpaused over
		// m_SFX_AmbientFadeIn seconds, which gives it a fade-in.
		MonoSingleton<AudioManager>.Instance.PlaySound (m_TypedPowerData.m_SFX_Ambient_Linkage);
		MonoSingleton<AudioManager>.Instance.PauseSound (m_TypedPowerData.m_SFX_Ambient_Linkage, 0f);
		MonoSingleton<AudioManager>.Instance.UnPauseSound (m_TypedPowerData.m_SFX_Ambient_Linkage, m_TypedPowerData.m_SFX_AmbientFadeIn);

		// This subscription is removed in ManagePowerDone, which stops hits after the power from
		// spawning effects.
		mCaster.OnHitEnemy += OnHitEnemy;
		m_IsFxCoolingDown = false;
		// Read once per unleash. A UI burst sends one particle to each entry of this list.
		m_PowerUIList = MonoSingleton<CombatManager>.Instance.CombatHUD.PowerHUD.PowerUI;
		AddDamageDealtModifierEffect (mCaster);
		AddReceivedDamageModifierEffect (mCaster);
		AddRechargeBonusEffect (mCaster);

		// The rise effect lives for the power duration plus the particle fade wait, and it is
		// parented to the caster so it moves with it.
		GameObject particuleFX = MonoSingleton<FXManager>.Instance.PlayFX (m_TypedPowerData.m_FxRise,
		                                  mCaster.transform.position,
		                                  Vector3.forward,
		                                  GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, "Power",
		                                  GetDuration()).gameObject;
		particuleFX.transform.SetParent (mCaster.transform);
	}

	/// <summary>
	/// Returns early if the caster already has this component, so an existing modifier is neither
	/// replaced nor reinitialized. If AddStatusEffect returns null, nothing is set up. The two
	/// methods below follow the same pattern.
	/// </summary>
	private void AddDamageDealtModifierEffect(CharacterController aCharacter)
	{
		DamageDealtModifier component = aCharacter.GetComponent<DamageDealtModifier> ();
		if (component != null)
		{
			return;
		}
		component = aCharacter.AddStatusEffect<DamageDealtModifier> (false);

		if (component != null)
		{
			DamageDealtModifierEffectData data = new DamageDealtModifierEffectData ();
			data.m_Duration = GetDuration ();
			data.m_pool = "Power";
			data.DamageMultiplier = m_TypedPowerData.m_DamageMultiplier;
			data.m_FlatDamage = m_TypedPowerData.m_FlatDamage;
			data.m_StatusClass = typeof(DamageDealtModifier);

			component.Init (data);
		}
	}


	private void AddReceivedDamageModifierEffect(CharacterController aCharacter)
	{
		ReceivedDamageModifierEffect component = aCharacter.GetComponent<ReceivedDamageModifierEffect> ();
		if (component != null)
		{
			return;
		}
		component = aCharacter.AddStatusEffect<ReceivedDamageModifierEffect> (false);

		if (component != null)
		{
			ReceivedDamageModifierEffectData data = new ReceivedDamageModifierEffectData ();
			data.DamageReduction = m_TypedPowerData.m_DamageReduction;
			data.m_Duration = GetDuration ();
			data.m_StatusClass = typeof(ReceivedDamageModifierEffect);

			component.Init (data);
		}
	}

	private void AddRechargeBonusEffect(CharacterController aCharacter)
	{
		RechargeBonusEffect component = aCharacter.GetComponent<RechargeBonusEffect> ();
		if (component != null)
		{
			return;
		}
		component = aCharacter.AddStatusEffect<RechargeBonusEffect> (false);

		if (component != null)
		{
			RechargeBonusEffectData data = new RechargeBonusEffectData ();
			data.m_Duration = GetDuration ();
			// The recharge value goes through GetEffect before it is stored, unlike the damage
			// values above, which are copied unchanged.
			data.m_RechargeModifier = GetEffect (m_TypedPowerData.m_RechargeModifier);
			data.m_StatusClass = typeof(RechargeBonusEffect);
		
			component.Init (data);
		}
	}

	/// <summary>
	/// The sound and the impact effect play on every hit. Only the UI burst is throttled by the
	/// cooldown flag. The int argument is not used.
	/// </summary>
	private void OnHitEnemy(GameObject aCharacter, int aInt)
	{
		MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent (m_TypedPowerData.m_SFX_Hit_Linkage, aCharacter.transform);
		CreateFXImpact ();
		if (!m_IsFxCoolingDown)
		{
			CreateUIFX (aCharacter);

			m_IsFxCoolingDown = true;
			// Restarting by name keeps a single cooldown timer running.
			StopCoroutine (DO_FX_COOLING_DOWN);
			StartCoroutine (DO_FX_COOLING_DOWN);
		}
	}

	private IEnumerator DoFxCoolingDown()
	{
		float time = 0f;
		// Counts scaled frame time, so the window follows Time.timeScale. For example, at 0.3
		// seconds and a steady 60 fps it clears after about 18 frames.
		while (time < m_TypedPowerData.m_FxUICooldown)
		{
			time += Time.deltaTime;
			yield return 0;
		}

		m_IsFxCoolingDown = false;
	}

	private void CreateFXImpact()
	{
		GameObject particuleFX = MonoSingleton<FXManager>.Instance.PlayFX (m_TypedPowerData.m_FxImpact,
		                                                                   mCaster.transform.position,
		                                                                   Vector3.zero,
		                                                                   m_TypedPowerData.m_FxHitDuration, "Power").gameObject;
		// The impact effect is aligned with and parented to the caster, not the enemy that was
		// hit.
		particuleFX.transform.rotation = mCaster.transform.rotation;
		particuleFX.transform.parent = mCaster.transform;
	}

	private void CreateUIFX(GameObject aCharacter)
	{
		int count = m_PowerUIList.Count;

		for (int i = 0; i < count; i++)
		{
			// Each particle gets its own random travel time. The effect lifetime covers travel,
			// offset, explosion and appear time. For example, with the defaults and a travel time
			// of 1.5: 1.5 + 0.1 + 0.3 + 0.3 = 2.2 seconds, and 2.2 - 0.3 = 1.9 is passed as the
			// final PlayFX argument.
			float duration = UnityEngine.Random.Range (m_TypedPowerData.m_FxLerpMinDuration, m_TypedPowerData.m_FxLerpMaxDuration);
			float fxDynamicDuration = duration + m_TypedPowerData.m_FxUIDynamicTimeOffset +  m_TypedPowerData.m_FxUIExplodeDuration + m_TypedPowerData.m_FxUIDynamicAppearDuration;
			GameObject fxUIDynamic = MonoSingleton<FXManager>.Instance.PlayFX (m_TypedPowerData.m_FxUIDynamic, 
			                                                                 aCharacter.transform.position, 
			                                                                 Vector3.forward,
			                                                                 fxDynamicDuration, "Power", 
			                                                                 fxDynamicDuration - m_TypedPowerData.m_FxUIExplodeDuration).gameObject;
			CloverOfMisfortuneUIElement element = fxUIDynamic.GetComponent<CloverOfMisfortuneUIElement> ();
			// OnAnimationPaused unsubscribes itself when the element reports arrival.
			element.OnAnimationPaused += OnAnimationPaused;
			// The particle starts from the hit character projected into HUD space and ends at the
			// middle transform of slot i.
			element.Init (m_TypedPowerData.m_FxUIDynamicAppearDuration, duration, CreateStartingPosition(aCharacter.transform), m_PowerUIList [i].m_MiddleTransform.position);
			element.Play();
		}
	}

	/// <summary>
	/// Projects the world position to screen pixels through the combat camera, then back into world
	/// space through the first HUD camera at depth 1. The result is a point one unit in front of
	/// that camera.
	/// </summary>
	private Vector3 CreateStartingPosition(Transform a_Transform)
	{
		Camera screenCamera = CombatManager.Instance.CombatHUD.m_ScreenCameras [0];
		Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint (CombatManager.Instance.GetCamera, a_Transform.position);
		
		return screenCamera.ScreenToWorldPoint (new Vector3 (screenPoint.x, screenPoint.y, 1f));
	}

	private void OnAnimationPaused(CloverOfMisfortuneUIElement a_Element, Vector3 a_Position)
	{
		// The explosion plays where the element stopped, for m_FxUIExplodeDuration seconds.
		a_Element.OnAnimationPaused -= OnAnimationPaused;

		MonoSingleton<FXManager>.Instance.PlayFX (m_TypedPowerData.m_FxUIExplode, 
		                                          a_Position, 
		                                          Vector3.forward,
		                                          m_TypedPowerData.m_FxUIExplodeDuration , "Power");
	}

	protected override void ManagePowerDone (bool a_IsPowerCanceled)
	{
		base.ManagePowerDone (a_IsPowerCanceled);

		mCaster.OnHitEnemy -= OnHitEnemy;
		// Stopped in both branches, so a pending cooldown cannot outlive the power.
		StopCoroutine (DO_FX_COOLING_DOWN);

		if (a_IsPowerCanceled)
		{
			MonoSingleton<AudioManager>.Instance.StopSound (m_TypedPowerData.m_SFX_Ambient_Linkage);
			// WaitUntilDone is stopped first in both branches, so at most one wait is ever
			// pending.
			StopCoroutine ("WaitUntilDone");
			OnPowerDone ();
		}
		else
		{
			// The ambient sound fades over the same m_WaitingTimeFadeParticules that WaitUntilDone
			// counts, so OnPowerDone comes as the fade finishes.
			MonoSingleton<AudioManager>.Instance.StopSound (m_TypedPowerData.m_SFX_Ambient_Linkage, m_TypedPowerData.m_WaitingTimeFadeParticules);
			StopCoroutine ("WaitUntilDone");
			StartCoroutine ("WaitUntilDone");
		}
	}

	/// <summary>
	/// Delays OnPowerDone by m_WaitingTimeFadeParticules seconds of scaled time, which lets the
	/// particles fade first.
	/// </summary>
	private IEnumerator WaitUntilDone()
	{
		float time = 0f;
		while (time < m_TypedPowerData.m_WaitingTimeFadeParticules) 
		{
			time += Time.deltaTime;
			yield return 0;
		}

		OnPowerDone ();
	}
	#endregion
}

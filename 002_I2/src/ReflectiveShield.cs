/*
 * A shield that follows a knight and reacts to projectiles. Init kills every projectile already
 * overlapping it and subscribes to the power cancel and duration events, which only stop the loop
 * sound and unsubscribe. Later projectiles reported by the collision sampler are bounced straight
 * away from the shield centre, and each bounce restarts a short colour and scale pulse. Start
 * captures the initial colour and scale that the pulse returns to. Leaving the pool wires the
 * collision callback, and entering the pool or destruction unwires everything.
 */
using FrimaEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ReflectiveShield : MonoBehaviour, IPoolableObject
{
	public CollisionSampler m_CollisionSampler;

	public Renderer m_Renderer;

	/// <summary>
	/// Captured in Start; BounceProjectile lerps back to this value and to mInitialScale.
	/// </summary>
	private Color mInitialColor;

	private Vector3 mInitialScale;

	private Transform mTarget;

	/// <summary>
	/// FixedUpdate reads mTarget, so Init has to run before the first physics step after the shield
	/// appears.
	/// </summary>
	public void Init(KnightController aTarget)
	{
		mTarget = aTarget.transform;
		base.transform.position = mTarget.position;
		// One-off sample: projectiles inside the shield at spawn are killed rather than bounced.
		m_CollisionSampler.SampleCollisions(OnInitialSample, LayerMaskConstants.PROJECTILE);
		MonoSingleton<PowerActivationManager>.Instance.PowerCanceled += OnPowerCanceled;
		MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone += OnPowerDurationDone;
	}

	/// <summary>
	/// Cancel removes both subscriptions, so a later duration-done event is not handled by this
	/// shield.
	/// </summary>
	private void OnPowerCanceled(EPower aPower)
	{
		if (aPower == EPower.REFLECTIVE_SHIELD)
		{
			MonoSingleton<AudioManager>.Instance.StopSound("Power_ReflectiveShield", 0.5f);
			MonoSingleton<PowerActivationManager>.Instance.PowerCanceled -= OnPowerCanceled;
			MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone -= OnPowerDurationDone;
		}
	}

	/// <summary>
	/// Removes only its own subscription; the cancel handler stays until OnEnterPool or OnDestroy
	/// drops it.
	/// </summary>
	private void OnPowerDurationDone(EPower aPower)
	{
		if (aPower == EPower.REFLECTIVE_SHIELD)
		{
			MonoSingleton<AudioManager>.Instance.StopSound("Power_ReflectiveShield", 0.5f);
			MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone -= OnPowerDurationDone;
		}
	}

	private void Start()
	{
		mInitialColor = m_Renderer.material.color;
		mInitialScale = base.transform.localScale;
	}

	private void OnInitialSample(List<GameObject> aProjectiles)
	{
		foreach (GameObject aProjectile in aProjectiles)
		{
			Projectile component = aProjectile.GetComponent<Projectile>();
			if (component != null)
			{
				component.Kill();
			}
		}
	}

	private void OnReceiveProjectile(GameObject aProjectile)
	{
		Projectile component = aProjectile.GetComponent<Projectile>();
		if (component != null)
		{
			// Direction runs from the shield centre to the projectile. For example, a projectile
			// at (2,0,0) with the shield at the origin is sent along +x.
			Vector3 aBounceDirection = (component.transform.position - base.transform.position).normalized;
			component.Bounce(aBounceDirection);
			// Stop and restart by name so every new hit begins the pulse again from full size.
			StopCoroutine("BounceProjectile");
			StartCoroutine("BounceProjectile");
		}
	}

	private void FixedUpdate()
	{
		base.transform.position = mTarget.position;
	}

	private IEnumerator BounceProjectile()
	{
        MonoSingleton<AudioManager>.Instance.PlaySound("ReflectiveShield_ReflectMissile_SFX", this.transform);
		Color currentColor = Color.white;
		currentColor.a = mInitialColor.a;
		// The pulse starts white, keeping the original alpha, at 1.3 times the initial scale.
		Vector3 currentScale = mInitialScale * 1.3f;
		float progress = 0f;
		while (progress < 1f)
		{
			m_Renderer.material.color = Color.Lerp(currentColor, mInitialColor, progress);
			base.transform.localScale = Vector3.Lerp(currentScale, mInitialScale, progress);
			// At 1.75 progress per second, the pulse lasts about 1 / 1.75 ≈ 0.57 s.
			progress += Time.deltaTime * 1.75f;
			yield return null;
		}
	}

	/// <summary>
	/// A pooled shield stops its pulse and drops every subscription, so it reacts to nothing while
	/// parked.
	/// </summary>
	public void OnEnterPool()
	{
		StopCoroutine("BounceProjectile");
		m_CollisionSampler.OnCollisionStart -= OnReceiveProjectile;
		MonoSingleton<PowerActivationManager>.Instance.PowerCanceled -= OnPowerCanceled;
		MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone -= OnPowerDurationDone;
	}

	/// <summary>
	/// Only the collision callback is wired here; the power events are wired again by Init.
	/// </summary>
	public void OnExitPool()
	{
		m_CollisionSampler.OnCollisionStart += OnReceiveProjectile;
	}

	private void OnDestroy()
	{
		StopCoroutine("BounceProjectile");
		m_CollisionSampler.OnCollisionStart -= OnReceiveProjectile;
		MonoSingleton<PowerActivationManager>.Instance.PowerCanceled -= OnPowerCanceled;
		MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone -= OnPowerDurationDone;
	}
}

/*
 * Runs Flight of the Phoenix. UnleashPower plays the activation sound, records the caster's yaw,
 * spawns a lava hitzone and a chest trail, and starts MoveCaster. MoveCaster finds a landing point
 * on a circle inside the arena, disables the knight controller and moves the caster along the
 * position curve. It then pools the trail and hits the enemies near the landing point. Meanwhile
 * every enemy the hitzone reports takes a hit. ManagePowerDone either tears everything down at
 * once or stops the hitzone and lets WaitUntilDone pool it after the fade time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FrimaEngine;

public class FlightOfThePhoenixPower : Power
{
	private const float COMPLETE_REVOLUTION = 360;
	private const string MOVE_CASTER = "MoveCaster";
	private const string WAIT_UNTIL_DONE = "WaitUntilDone";

	FlightOfThePhoenixData mTypedPowerData;

	private AudioSource m_HitzoneSfx;
	private FlightOfThePhoenixLavaPool m_Hitzone;
	private GameObject m_Trail;
	/// <summary>
	/// The caster's local yaw at unleash; MoveCaster adds it to the world yaw to get its first
	/// trial angle.
	/// </summary>
	private float m_StartingAngle;

	//----------
	// Functions
	//----------
	public override void Cast()
	{
		mTypedPowerData = PowerUtil.GetPowerData(EPower.FLIGHT_OF_THE_PHOENIX) as FlightOfThePhoenixData;
		SetPowerData(mTypedPowerData);
		mCaster.CastPower(mTypedPowerData.PowerID, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(mTypedPowerData.m_ActivateSfxLinakge, 1.0f);
		m_StartingAngle = mCaster.transform.localEulerAngles.y;
		CreateHitzone();
		CreateTrail();
		// Stopping by name first prevents two jumps from running if the power is unleashed again.
		StopCoroutine(MOVE_CASTER);

		StartCoroutine(MOVE_CASTER);
	}

	private void CreateHitzone()
	{
		m_Hitzone = MonoSingleton<FXManager>.Instance.PlayFX(EFX.FLIGHT_OF_THE_PHOENIX,
															 mCaster.transform.position,
															 Vector3.forward,
															 0,
															 "Power").gameObject.GetComponent<FlightOfThePhoenixLavaPool>();
		m_Hitzone.OnCollisionDetected += OnCollisionDetected;
		// The lava pool's cooldown, after the colour adjustment from PowerUtil, limits how often
		// one enemy can take a hit.
		m_Hitzone.Init(PowerUtil.GetNegatifEffect(mTypedPowerData.m_HitzoneCooldown, mTypedPowerData.PowerColor),
					   mTypedPowerData.m_HitzoneUpdateInterval);
		m_HitzoneSfx = MonoSingleton<GameAudioManager>.Instance.Play3DSound(mTypedPowerData.m_LoopingSfxLinkage,
																			m_Hitzone.transform.position);

	}

	private void OnCollisionDetected(List<GameObject> a_EnemyList)
	{
		int count = a_EnemyList.Count;
		for (int i = 0; i < count; ++i)
		{
			AddHit(a_EnemyList[i].GetComponent<CharacterController>());
		}
	}

	private void AddHit(CharacterController a_Character)
	{
		// Damage comes from the flat and ratio hitzone values adjusted for the power colour. The
		// hit is flagged as not direct and carries the hit sound.
		HitData hData = new HitData(PowerUtil.GetDamage(mTypedPowerData.m_HitzoneFlatDamage,
														mTypedPowerData.m_HitzoneRatioDamage,
														mTypedPowerData.PowerColor),
									null,
									mTypedPowerData.PowerColor);
		hData.HitSoundName = mTypedPowerData.m_HitSfxLinkage;
		hData.IsDirect = false;
		a_Character.ReceiveHit(hData);
	}

	private void CreateTrail()
	{
		m_Trail = MonoSingleton<FXManager>.Instance.PlayFX(EFX.FLIGHT_OF_THE_PHOENIX_TRAIL,
														   mCaster.transform.position,
														   Vector3.forward,
														   0,
														   "Power").gameObject;
		m_Trail.SetActive(false);
		m_Trail.transform.parent = mCaster.KnightVisualRef.ChestBone;
		m_Trail.SetActive(true);
	}

	private IEnumerator MoveCaster()
	{
		// For example, a world yaw of 30 plus a starting yaw of 30 gives 60 degrees. The point is
		// measured from +x toward +z, so 0 degrees with radius 6.5 lands 6.5 units along x.
		float angle = mCaster.transform.eulerAngles.y + m_StartingAngle;
		Vector3 startingPosition = mCaster.transform.position;
		Vector3 endingPosition = mCaster.transform.position;
		// Each rejected try steps the angle by m_AngleIncrementer and wraps it past 360. For
		// example, 355 plus 10 becomes 5.
		do
		{
			endingPosition.x = mCaster.transform.position.x + mTypedPowerData.m_JumpRadius * Mathf.Cos(angle * Mathf.Deg2Rad);
			endingPosition.z = mCaster.transform.position.z + mTypedPowerData.m_JumpRadius * Mathf.Sin(angle * Mathf.Deg2Rad);
			angle += mTypedPowerData.m_AngleIncrementer;
			if (angle >= COMPLETE_REVOLUTION)
			{
				angle %= COMPLETE_REVOLUTION;
			}
		}
		while (MonoSingleton<CombatManager>.Instance.IsPositionInsideArena(endingPosition) == false);
		float time = 0;
		float timeRatio = 0;
		Vector3 newPosition = Vector3.zero;

		PrepareCasterJumping(true);
		mCaster.GetAnimator().Play(mTypedPowerData.m_JumpingAnimLinkage);
		while (timeRatio < 1.0f)
		{
			time += Time.deltaTime;
			// The ratio is clamped to 1 so the last frame lands exactly on the curve's end value.
			// For example, a 0.75 s jump at 0.02 s frames takes about 38 frames.
			timeRatio = time / mTypedPowerData.m_JumpDuration;
			timeRatio = timeRatio < 1.0f ? timeRatio : 1.0f;
			newPosition = Vector3.Lerp(startingPosition, endingPosition, mTypedPowerData.m_PositionCurve.Evaluate(timeRatio));
			mCaster.transform.position = newPosition;
			yield return 0;
		}
		mCaster.transform.position = newPosition;

		MonoSingleton<FXManager>.Instance.StopParticleEmitters(m_Trail);
		MonoSingleton<FXManager>.Instance.AddToPool(m_Trail, "Power");

		PrepareCasterJumping(false);
		HitAfterJump();
	}

	/// <summary>
	/// Passing true disables player control and hides the selection effect for the jump; passing
	/// false restores both.
	/// </summary>
	private void PrepareCasterJumping(bool a_IsStarting)
	{
		mCaster.GetKnightController().enabled = !a_IsStarting;
		mCaster.KnightVisualRef.m_SelectedFX.SetActive(!a_IsStarting);
	}

	private void HitAfterJump()
	{
		List<CharacterController> hitList = new List<CharacterController>();
		CharacterController tempTarget = null;
		MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_CrackFx,
												 mCaster.transform.position,
												 Vector3.forward,
												 mTypedPowerData.m_CrackFxDuration,
												 "Power");
		MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_SmokeFx,
												 mCaster.transform.position,
												 Vector3.forward,
												 mTypedPowerData.m_SmokeFxDuration,
												 "Power");
		// Draws enemies until the call returns null, passing the growing hitList each time; all
		// collected enemies are then hit at once.
		do
		{
			tempTarget = CombatEnemyUtil.GetRandomEnemyInRange(mCaster.transform.position,
															   mTypedPowerData.m_HitzoneAfterJump,
															   hitList);
			if (tempTarget != null)
			{
				hitList.Add(tempTarget);
			}
		}
		while (tempTarget != null);

		int count = hitList.Count;
		for (int i = 0; i < count; ++i)
		{
			AddHit(hitList[i]);
		}
	}

	/// <summary>
	/// When the flag is true, everything is torn down now. When it is false, the hitzone stops and
	/// its emitters fade before WaitUntilDone pools it.
	/// </summary>
	override protected void ManagePowerDone(bool a_IsUsingBaseDone)
	{
		base.ManagePowerDone(a_IsUsingBaseDone);
		m_HitzoneSfx.Stop();
		if (a_IsUsingBaseDone == true)
		{
			if(m_Hitzone != null)
			{
				m_Hitzone.StopAll();
				MonoSingleton<FXManager>.Instance.StopParticleEmitters(m_Hitzone.gameObject);
				m_Hitzone.OnCollisionDetected -= OnCollisionDetected;
				MonoSingleton<FXManager>.Instance.AddToPool(m_Hitzone.gameObject, "Power");
			}
			// The trail may already have been pooled on landing in MoveCaster, so it is pooled
			// here only while still active.
			if (m_Trail.activeSelf == true)
			{
				MonoSingleton<FXManager>.Instance.StopParticleEmitters(m_Trail);
				MonoSingleton<FXManager>.Instance.AddToPool(m_Trail, "Power");
			}
			// Stops any pending fade wait so OnPowerDone is not reached a second time from
			// WaitUntilDone.
			StopCoroutine(WAIT_UNTIL_DONE);
			OnPowerDone();
		}
		else
		{
		
			if(m_Hitzone != null)
			{
				m_Hitzone.StopAll();
				MonoSingleton<FXManager>.Instance.StopParticleEmitters(m_Hitzone.gameObject);
			}
			// Restarts the fade wait if a previous ending had already begun one.
			StopCoroutine(WAIT_UNTIL_DONE);
			StartCoroutine(WAIT_UNTIL_DONE);
		}
	}

	private IEnumerator WaitUntilDone()
	{
		float time = 0;

		while(time < mTypedPowerData.m_WaitingTimeFadeParticules)
		{
			time += Time.deltaTime;
			yield return 0;
		}
		// The trail is not handled here, because MoveCaster pools it when the caster lands.
		m_Hitzone.OnCollisionDetected -= OnCollisionDetected;
		MonoSingleton<FXManager>.Instance.AddToPool(m_Hitzone.gameObject, "Power");
		OnPowerDone();
	}
}

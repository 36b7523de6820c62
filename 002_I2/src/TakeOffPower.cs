/*
 * Lifts the caster into the air with wings attached and brings it down on the nearest enemy.
 * UnleashPower attaches the wing effect to the spine bone and starts one coroutine that does the
 * rest in order. That coroutine waits, launches the caster with gravity and collisions off and the
 * caster paused, and waits again. It then moves the caster onto the closest enemy, restores
 * physics and pushes it down; after one more wait it pools the fall trail and calls OnPowerDone.
 * The ToPreload indices pick the effects, so the data's preload list must hold them in that order.
 */
using UnityEngine;
using System.Collections;
using FrimaEngine;
using System.Collections.Generic;

public class TakeOffPower : Power
{
	private TakeOffData mTypedPowerData;
	private Transform m_WingsTrans;

	public override void Cast()
	{
		mTypedPowerData = PowerUtil.GetPowerData(EPower.TAKE_OFF) as TakeOffData;
		SetPowerData(mTypedPowerData);
		mCaster.CastPower(EPower.TAKE_OFF, UnleashPower);
	}

	public override void UnleashPower()
	{
		Transform spineBone = mCaster.GetSpineBone();
		// The wings keep their world pose when parented; their collider stays off during the rise
		// and is turned on for the landing.
		m_WingsTrans = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.ToPreload[0].Object, spineBone.position, spineBone.forward, 0f, "Power").transform;
		m_WingsTrans.SetParent(spineBone, true);
		m_WingsTrans.GetComponent<TakeOffWings>().Init(mTypedPowerData, mCaster);
		m_WingsTrans.GetComponent<Collider>().enabled = false;

		MonoSingleton<AudioManager>.Instance.PlaySound("Power_TakeOff", 1f);

		StartCoroutine("WaitAndTakeOff");
	}

	private IEnumerator WaitAndTakeOff()
	{
		// The caster is invincible from the start of the launch delay until the landing begins.
		mCaster.IsInvincible = true;
		yield return new WaitForSeconds(mTypedPowerData.m_LaunchDelay);
		MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.ToPreload[2].Object, mCaster.transform.position, mCaster.transform.forward, 0f, "Power");

		GameObject trailRise = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.ToPreload[4].Object, mCaster.transform.position, mCaster.transform.forward, 0f, "Power").gameObject;
		// The trail is turned off while it is parented to the caster, then turned on again.
		trailRise.SetActive(false);
		trailRise.transform.parent = mCaster.transform;
		trailRise.SetActive(true);

		Rigidbody rb = mCaster.GetComponent<Rigidbody>();
		rb.AddForce(new Vector3(0, mTypedPowerData.m_LaunchForce, 0), ForceMode.Impulse);
		// With gravity and collision detection off, the upward impulse carries the caster up
		// unhindered until the land delay has passed.
		rb.useGravity = false;
		rb.detectCollisions = false;

		mCaster.SetPaused(true);

		yield return new WaitForSeconds(mTypedPowerData.m_LandDelay);

		mCaster.IsInvincible = false;

		MonoSingleton<FXManager>.Instance.AddToPool(trailRise, "Power");
		m_WingsTrans.Rotate(0, 0, 180);
		m_WingsTrans.localPosition = new Vector3(0, 2.4f, 0);
		m_WingsTrans.GetComponent<Collider>().enabled = true;
		
		GameObject trailFall = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.ToPreload[3].Object, mCaster.transform.position, mCaster.transform.forward, 0f, "Power").gameObject;
		trailFall.gameObject.SetActive(false);
		trailFall.transform.SetParent(mCaster.transform, true);
		trailFall.SetActive(true);

		CharacterController closestEnemy = CombatEnemyUtil.GetClosestEnemy(mCaster.transform.position, null);
		if (closestEnemy != null)
		{
			// The caster is moved onto the enemy's position; if no enemy is found, it falls from
			// where it is.
			mCaster.transform.position = closestEnemy.transform.position;
		}

		rb.detectCollisions = true;
		rb.useGravity = true;
		// Velocity is cleared so that the downward impulse, equal to the launch force, acts alone.
		rb.velocity = Vector3.zero;
		rb.AddForce(new Vector3(0, -mTypedPowerData.m_LaunchForce, 0), ForceMode.Impulse);

		mCaster.SetPaused(false);

		yield return new WaitForSeconds(mTypedPowerData.m_BringBackCamDelay);

		MonoSingleton<FXManager>.Instance.AddToPool(trailFall.gameObject, "Power");
		OnPowerDone();
	}
}

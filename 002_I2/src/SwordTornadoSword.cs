/*
 * Drives one sword of the tornado. It dissolves in over about a second while already orbiting the
 * caster, then starts spinning on its own axis and checking for enemy hits. The orbit, spin and
 * hit checks are endless coroutines that stop only when this object's coroutines stop. Init must
 * be called first, since every coroutine reads mCaster and mPowerData.
 */
using UnityEngine;
using System.Collections;
using FrimaEngine;
using System.Collections.Generic;

public class SwordTornadoSword : MonoBehaviour
{
	public GameObject m_ToDissolve;
	public CollisionSampler m_CollisionSampler;

	private float mGlobalRotationSpeed = 0;
	private float mLocalRotationSpeed = 0;
	private KnightController mCaster;
	private SwordTornadoData mPowerData;
	private float mAngle;
	private float mHitTimer;


	/// <summary>
	/// Per-sword record of recently hit enemies and the seconds left before this sword can hit them
	/// again; the other sword keeps its own record.
	/// </summary>
	private Dictionary<GameObject, float> mInvincibleEnemies = new Dictionary<GameObject, float>();

	public void Init(KnightController aCaster, SwordTornadoData aPowerData, float aStartAngle)
	{
		mAngle = aStartAngle;
		transform.rotation = Quaternion.Euler(new Vector3(-90, 0, 0));
		mPowerData = aPowerData;
		mCaster = aCaster;
		mGlobalRotationSpeed = 0;
		mLocalRotationSpeed = 0;
		// Starting the timer at HitRate makes the first check after appearing strike at once.
		mHitTimer = mPowerData.HitRate;
		StartCoroutine("Appear");
		StartCoroutine("SpinGlobal");
	}

	private IEnumerator ManageCollisions()
	{
		while (true)
		{
			mHitTimer += Time.deltaTime;
			List<GameObject> invincibleEnemiesToRemove = new List<GameObject>();

			// The keys are copied first because values are changed and entries removed during the
			// loop, and either change would break a direct enumeration of the dictionary.
			List<GameObject> enemies = new List<GameObject>(mInvincibleEnemies.Keys);
			foreach (GameObject enemy in enemies)
			{
				mInvincibleEnemies[enemy] -= Time.deltaTime;
				if (mInvincibleEnemies[enemy] <= 0)
				{
					invincibleEnemiesToRemove.Add(enemy);
				}
			}

			for (int i = invincibleEnemiesToRemove.Count - 1; i >= 0; i--)
			{
				mInvincibleEnemies.Remove(invincibleEnemiesToRemove[i]);				
			}

			List<GameObject> collisionList =  m_CollisionSampler.GetCollisions(LayerMaskConstants.ENEMY);
			// Hits are checked only every HitRate seconds. With 0.5, each sword strikes at most
			// twice per second, each time hitting every enemy in the collision list at that
			// moment.
			if (mHitTimer >= mPowerData.HitRate)
			{
				mHitTimer = 0;

				for (int i = collisionList.Count - 1; i >= 0; i--)
				{
					if (mInvincibleEnemies.ContainsKey(collisionList[i]))
					{
						continue;
					}

					EnemyController enemy = collisionList[i].GetComponent<EnemyController>();
					if (enemy != null)
					{
						// Knockback points from the caster through the sword, flattened to the
						// ground plane.
						Vector3 dir = transform.position - mCaster.transform.position;
						dir.y = 0;
						dir.Normalize();
						enemy.KnockBack(dir, mPowerData.KnockbackForce);
						HitData hitData = new HitData(PowerUtil.GetDamage(mPowerData.m_FlatBaseDamage, mPowerData.AttackPowerPercent, EPowerColor.BLUE), mCaster, EPowerColor.BLUE);
						hitData.HitStrength = EHitStrength.MEDIUM;
						enemy.ReceiveHit(hitData);
						MonoSingleton<FXManager>.Instance.PlayFX(mPowerData.ImpactFX, enemy.transform.position, transform.forward, 0.75f, "Power");

						// Each struck enemy is then skipped by this sword for 0.3 s.
						mInvincibleEnemies[enemy.gameObject] = 0.3f;
					}
				}
			}

			yield return null;
		}
	}

	private IEnumerator Appear()
	{
		float dissolve = 0;
		// Raises _Dissolve from 0 to 1 at one per second; damage and self-spin only start once
		// this ends.
		while (dissolve < 1)
		{
			dissolve += Time.deltaTime;
			m_ToDissolve.GetComponent<Renderer>().material.SetFloat("_Dissolve", dissolve);
			yield return null;
		}

		OnAppearDone();
	}

	private void OnAppearDone()
	{
		StartCoroutine("SpinLocal");
		StartCoroutine("ManageCollisions");
	}

	private IEnumerator SpinGlobal()
	{
		while (true)
		{
			Vector3 pos = Vector3.zero;
			// Sin goes on x and cos on z, so angle 0 is 2.5 units along +z from the caster and π
			// is along -z; y is fixed at world height 1.
			pos.x = mCaster.transform.position.x + Mathf.Sin(mAngle) * 2.5f;
			pos.y = 1;
			pos.z = mCaster.transform.position.z + Mathf.Cos(mAngle) * 2.5f;
			transform.position = pos;
			// The speed is in degrees per second: 420 gives about 1.17 turns per second.
			mAngle += mPowerData.MaxRotationAroundPlayerSpeed * Mathf.Deg2Rad * Time.deltaTime;
			yield return null;
		}
	}

	private IEnumerator SpinLocal()
	{
		while (true)
		{
			mGlobalRotationSpeed = Mathf.Min(mPowerData.MaxRotationAroundPlayerSpeed, mGlobalRotationSpeed + mPowerData.RotationsAcceleration * Time.deltaTime);
			mLocalRotationSpeed = Mathf.Min(mPowerData.MaxRotationAroundSelfSpeed, mLocalRotationSpeed + mPowerData.RotationsAcceleration * Time.deltaTime);
			// Turns the dissolving mesh about its local y axis at MaxRotationAroundSelfSpeed
			// degrees per second, 775 by default.
			m_ToDissolve.transform.Rotate(0, -mPowerData.MaxRotationAroundSelfSpeed * Time.deltaTime, 0);
			yield return null;
		}
	}
}

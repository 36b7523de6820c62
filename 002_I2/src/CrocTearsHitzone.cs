/*
 * Controls the spawned puddle. Spawn places it, sets the lily pad lifetimes to the power duration,
 * and after the spawn-in delay starts polling the collision sampler for enemies. On the first
 * enemy found, it bites every enemy in the zone, waits the attack cooldown, hides the attack
 * effect and resumes polling. Disappear stops all coroutines and plays the dissolve. The
 * power-duration subscription is added on leaving the pool and removed on entering it or in
 * OnPowerDone, which also stops polling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;


public class CrocTearsHitzone : MonoBehaviour, IPoolableObject
{
	public CrocTearsData m_TypedData;

	public GameObject m_ToMove;
	public GameObject m_Puddle;
	public GameObject m_AttackFX;
	public CrocTearsAttack m_Attack;
	public CollisionSampler m_Sampler;
	public List<ParticleSystem> m_LillypadList;

	public GameObject m_DissolveOut;

	/// <summary>
	/// Set to true only around the synchronous AttackDetectedEnemy call in SpawnHitAnimation, and
	/// cleared again in the same frame.
	/// </summary>
	private bool mActivated;

	public void Spawn(Vector3 aSpawnPosition, Vector3 aSpawnFrom, CrocTearsData a_TypedData)
	{
		m_TypedData = a_TypedData;

		// The root is placed at the caster's side, while m_ToMove goes to the target spot.
		transform.position = aSpawnFrom;
		m_ToMove.transform.position = aSpawnPosition;
		m_DissolveOut.SetActive(false);
		// The lily pad particle lifetime is set to the power duration after scaling by the power
		// color.
		SetLifetime(PowerUtil.GetDuration(m_TypedData.Duration, m_TypedData.PowerColor));
		StopCoroutine("AppearAnimation");
		StartCoroutine("AppearAnimation");
	}

	private void SetLifetime(float aDuration)
	{
		for (int i = 0; i < m_LillypadList.Count; ++i)
		{
			m_LillypadList[i].startLifetime = aDuration;
		}
	}

	private IEnumerator AppearAnimation()
	{
		float time = 0f;
		while (time < m_TypedData.m_SpawnInDelay)
		{
			time += Time.deltaTime;
			yield return 0;
		}

		StopCoroutine("SampleCollisions");
		StartCoroutine("SampleCollisions");
	}

	private IEnumerator SampleCollisions()
	{
		bool foundEnemy = false;

		while (!foundEnemy)
		{
			// Polls once per frame. A frame whose collisions contain no EnemyController simply
			// loops again.
			List<GameObject> collisions = m_Sampler.GetCollisions(LayerMaskConstants.ENEMY);

			if (collisions.Count != 0)
			{
				int i = 0;
				while (i < collisions.Count)
				{
					EnemyController enemy = collisions[i].GetComponent<EnemyController>();

					if (enemy != null)
					{
						foundEnemy = true;

						StopCoroutine (SpawnHitAnimation (enemy));
						StartCoroutine (SpawnHitAnimation (enemy));
						// Polling ends here and restarts only when SpawnHitAnimation finishes its
						// cooldown.
						break;
					}

					++i;
				}
			}

			yield return 0;
		}
	}

	private IEnumerator SpawnHitAnimation(EnemyController aEnemy)
	{
		mActivated = true;
		AttackDetectedEnemy ();
		mActivated = false;
		
		float time = 0f;
		while (time < m_TypedData.m_AttackCoolDown)
		{
			time += Time.deltaTime;
			yield return 0;
		}		
		m_AttackFX.SetActive (false);
		StopCoroutine("SampleCollisions");
		StartCoroutine("SampleCollisions");
	}

	private void AttackDetectedEnemy()
	{
		// Queries the sampler again so that every enemy now in the zone is bitten, not only the
		// one that triggered detection.
		List<EnemyController> toBite = new List<EnemyController> ();
		List<GameObject> enemies = m_Sampler.GetCollisions (LayerMaskConstants.ENEMY);
		for (int i = 0; i < enemies.Count; ++i)
		{
			EnemyController enemy = enemies[i].GetComponent<EnemyController>();
			if (enemy != null)
			{
				toBite.Add(enemy);
			}
		}
		m_Attack.Init (toBite, m_TypedData);
		// The attack effect is placed on the puddle, which sits at the target spot rather than at
		// the root.
		m_AttackFX.transform.position = m_Puddle.transform.position;
		m_AttackFX.SetActive (true);
		m_Attack.OnBite();
	}

	public void Disappear()
	{
		StopAllCoroutines();

		if (mActivated)
		{
			AttackDetectedEnemy();
		}

		m_DissolveOut.SetActive(true);
		// The puddle's emitters are stopped rather than disabled, so existing particles can fade
		// out.
		MonoSingleton<FXManager>.Instance.StopParticleEmitters(m_Puddle);
	}

	public void OnEnterPool()
	{
		StopAllCoroutines();
		MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone -= OnPowerDurationDone;
		m_DissolveOut.SetActive(false);
	}

	public void OnExitPool()
	{
		mActivated = false;
		m_AttackFX.SetActive(false);
		MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone += OnPowerDurationDone;
	}

	private void OnPowerDurationDone(EPower aPower)
	{
		// Duration ends of other powers are ignored.
		if (aPower == m_TypedData.PowerID && !mActivated)
		{
			OnPowerDone ();
		}
	}

	public void OnPowerDone()
	{
		StopCoroutine ("SampleCollisions");
		MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone -= OnPowerDurationDone;
	}
}

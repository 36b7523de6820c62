/*
 * Poolable lava hitzone that reports enemies touching it, each enemy at most once per cooldown.
 * Init resets the cooldown list and restarts a coroutine that enables the collision sampler,
 * samples once right away, then samples every m_UpdateInterval seconds, and counts every entry
 * down each frame. Newly seen enemies get a fresh cooldown entry and are passed to
 * OnCollisionDetected. Expired entries are dropped so the enemy can be reported again. Entering
 * the pool stops the coroutine, disables sampling and clears the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using FrimaEngine;


public class FlightOfThePhoenixLavaPool :
	MonoBehaviour,
	IPoolableObject
{
	public CollisionSampler m_CollisionSampler;

	private const string WAIT_BEFORE_APPLYING_HIT = "WaitBeforeApplyingHit";

	/// <summary>
	/// Holds the enemies already reported whose cooldown has not yet run out.
	/// </summary>
	private List<TargetCooldown> m_CooldownList;

	private float m_UpdateInterval;
	private float m_Cooldown;

	//----------
	// Events
	//----------
	public event System.Action<List<GameObject>> OnCollisionDetected;

	//----------
	// Functions
	//----------
	public void Init(float a_Cooldown,
					 float a_UpdateInterval)
	{
		m_CooldownList = new List<TargetCooldown>();
		m_Cooldown = a_Cooldown;
		m_UpdateInterval = a_UpdateInterval;

		// Starting by name lets the coroutine be stopped by name. Stopping first keeps a reused
		// object from running two sampling loops.
		StopCoroutine(WAIT_BEFORE_APPLYING_HIT);
        StartCoroutine(WAIT_BEFORE_APPLYING_HIT);
	}

	private IEnumerator WaitBeforeApplyingHit()
	{
		float deltaTime = 0;
		float time = 0;

		m_CollisionSampler.enabled = true;
	
		ManageNewTarget();

		while (true)
		{
			deltaTime = Time.deltaTime;
			time += deltaTime;
			// The timer resets to 0 instead of subtracting the interval. For example, at 60 fps
			// with a 0.25 s interval, sampling happens about every 16 frames.
			if (time > m_UpdateInterval)
			{
				ManageNewTarget();
				time = 0;
			}
			ManageCooldown(deltaTime);
			yield return 0;
		}
	}
	
	private static bool RemoveReadyTarget(TargetCooldown a_TargetCooldown)
	{
		return a_TargetCooldown.m_Cooldown <= 0;
	}

	private void ManageNewTarget()
	{
		List<GameObject> newCdTarget = new List<GameObject>();
		List<GameObject> collisionList = m_CollisionSampler.GetCollisions(LayerMaskConstants.ENEMY);

		int targetCount = collisionList.Count;
		int cdListCount = m_CooldownList.Count;
		
		for (int i = 0; i < targetCount; ++i)
		{
			// With no cooldown entries, the only filtering is against duplicates within this
			// sample.
			if (cdListCount == 0)
			{
				if (!newCdTarget.Contains(collisionList[i])) newCdTarget.Add(collisionList[i]);
			}
			else
			{
                bool add = true;
				for (int k = 0; k < cdListCount; ++k)
				{
					if (m_CooldownList[k].m_Target == collisionList[i])
					{
						add = false;
					}
				}
				if (add && !newCdTarget.Contains(collisionList[i]))
				{
					newCdTarget.Add(collisionList[i]);
				}
			}
		}
		
		int count = newCdTarget.Count;
		for (int i = 0; i < count; ++i)
		{
			m_CooldownList.Add(new TargetCooldown(newCdTarget[i], m_Cooldown));
		}

		// The event fires even when no new enemy was found, passing an empty list.
		if (OnCollisionDetected != null)
		{
			OnCollisionDetected(newCdTarget);
		}
	}

	private void ManageCooldown(float a_DeltaTime)
	{
		int count = m_CooldownList.Count;
		for (int i = 0; i < count; ++i)
		{
			m_CooldownList[i].m_Cooldown -= a_DeltaTime;
			
		}
		// Entries are removed after the decrement. For example, a 1.0 s cooldown expires after
		// about 1 s, and the enemy can be reported at the next sample.
		m_CooldownList.RemoveAll(RemoveReadyTarget);
	}

	public void OnEnterPool()
	{
		StopAll();
		m_CollisionSampler.enabled = false;
		m_CooldownList.Clear();
	}

	public void OnExitPool()
	{
		m_CollisionSampler.enabled = false;
	}

	public void StopAll()
	{
		StopCoroutine(WAIT_BEFORE_APPLYING_HIT);
	}

	/// <summary>
	/// A class rather than a struct, so the in-place decrement in ManageCooldown changes the stored
	/// entries.
	/// </summary>
	private class TargetCooldown
	{
		public GameObject m_Target;
		public float m_Cooldown;

		public TargetCooldown(GameObject a_Target,
							  float a_Cooldown)
		{
			m_Target = a_Target;
			m_Cooldown = a_Cooldown;
		}
	}

}

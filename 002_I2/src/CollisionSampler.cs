/*
 * Overlaps come from two sources: objects recorded by the trigger callbacks, and objects whose
 * bounds box meets this object's bounds box in a scan of the scene's colliders. GetAllCollisions
 * merges the two without duplicates, and GetCollisions keeps those whose layer bit is in a mask.
 * FixedUpdate compares that filtered list with the previous step's list to raise the start and end
 * events, then answers the requests queued by SampleCollisions. Each object still listed when the
 * component is disabled is reported as ended.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reports the objects whose colliders overlap this object's collider: those that entered its
/// trigger (OnTriggerEnter/OnTriggerExit) and those whose collider bounds intersect its bounds.
/// OnCollisionStart/OnCollisionEnd fire each physics step for the objects of m_LayerMask that
/// began or stopped overlapping. SampleCollisions answers at the next physics step.
/// </summary>
public class CollisionSampler : MonoBehaviour
{
	#region Fields
	/// <summary>
	/// A value of -1 has every bit set, so by default objects on any layer raise the events.
	/// </summary>
	public LayerMaskConstants m_LayerMask = (LayerMaskConstants)(-1);

	public event Action<GameObject> OnCollisionStart;
	public event Action<GameObject> OnCollisionEnd;

	List<GameObject> mTriggered = new List<GameObject>();
	List<GameObject> mColliding = new List<GameObject>();
	/// <summary>
	/// Callbacks queued by SampleCollisions, each with its mask as an int; each one is answered
	/// once, in the next FixedUpdate, and then dropped.
	/// </summary>
	List<KeyValuePair<Action<List<GameObject>>, int>> mPendingSamples = new List<KeyValuePair<Action<List<GameObject>>, int>>();
	#endregion

	#region Queries
	public List<GameObject> GetCollisions(int aLayerMask)
	{
		List<GameObject> lResult = new List<GameObject>();
		foreach (GameObject lObject in GetAllCollisions())
		{
			// An object is kept when its layer's bit is set in the mask; for example, an object on
			// layer 16 is tested against 1 << 16 = 65536.
			if ((aLayerMask & (1 << lObject.layer)) != 0)
			{
				lResult.Add(lObject);
			}
		}
		return lResult;
	}

	public List<GameObject> GetCollisions(LayerMaskConstants aLayerMask)
	{
		return GetCollisions((int)aLayerMask);
	}

	public List<GameObject> GetCollisions(LayerMask aLayerMask)
	{
		return GetCollisions(aLayerMask.value);
	}

	public bool IsCollidingWith(GameObject aObject)
	{
		return aObject != null && GetAllCollisions().Contains(aObject);
	}

	public void SampleCollisions(Action<List<GameObject>> aCallback, LayerMaskConstants aLayerMask)
	{
		mPendingSamples.Add(new KeyValuePair<Action<List<GameObject>>, int>(aCallback, (int)aLayerMask));
	}

	List<GameObject> GetAllCollisions()
	{
		List<GameObject> lResult = new List<GameObject>();
		// Destroyed or inactive objects are pruned from the trigger list on each query, so they
		// are not reported.
		mTriggered.RemoveAll(o => o == null || !o.activeInHierarchy);
		lResult.AddRange(mTriggered);
		Collider lOwn = GetComponent<Collider>();
		// Without an enabled collider of its own on an active object, the sampler reports only the
		// trigger list.
		if (lOwn == null || !lOwn.enabled || !gameObject.activeInHierarchy)
		{
			return lResult;
		}
		Bounds lBounds = lOwn.bounds;
		// Scans every active Collider in the scene on each call, so the cost grows with the number
		// of colliders in the scene.
		foreach (Collider lOther in UnityEngine.Object.FindObjectsOfType<Collider>())
		{
			// Skips this object's own colliders and any object already in the result, so each
			// object is listed once even when it has several colliders.
			if (lOther != lOwn && lOther.enabled && lOther.gameObject != gameObject && lOther.gameObject.activeInHierarchy
				&& !lResult.Contains(lOther.gameObject) && Overlaps(lBounds, lOther.bounds))
			{
				lResult.Add(lOther.gameObject);
			}
		}
		return lResult;
	}

	static bool Overlaps(Bounds aA, Bounds aB)
	{
		Vector3 lMinA = aA.min, lMaxA = aA.max, lMinB = aB.min, lMaxB = aB.max;
		// Per-axis interval test with inclusive edges, so boxes that only touch still count: a max
		// x of 2 against a min x of 2 overlaps.
		return lMinA.x <= lMaxB.x && lMaxA.x >= lMinB.x && lMinA.y <= lMaxB.y && lMaxA.y >= lMinB.y && lMinA.z <= lMaxB.z && lMaxA.z >= lMinB.z;
	}
	#endregion

	#region Unity
	void OnTriggerEnter(Collider aOther)
	{
		if (!mTriggered.Contains(aOther.gameObject))
		{
			mTriggered.Add(aOther.gameObject);
		}
	}

	void OnTriggerExit(Collider aOther)
	{
		mTriggered.Remove(aOther.gameObject);
	}

	void FixedUpdate()
	{
		// Nobody listens: nothing to compare.
		List<GameObject> lNow = (OnCollisionStart == null && OnCollisionEnd == null) ? new List<GameObject>() : GetCollisions((int)m_LayerMask);
		List<GameObject> lBefore = mColliding;
		mColliding = lNow;
		// Objects in the new list that were not in the previous one have started overlapping; the
		// loop runs over a copy of that list.
		foreach (GameObject lObject in lNow.ToArray())
		{
			if (!lBefore.Contains(lObject) && OnCollisionStart != null)
			{
				OnCollisionStart(lObject);
			}
		}
		foreach (GameObject lObject in lBefore)
		{
			// Objects in the previous list that are missing from the new one have ended; destroyed
			// ones get no end event.
			if (!lNow.Contains(lObject) && OnCollisionEnd != null && lObject != null)
			{
				OnCollisionEnd(lObject);
			}
		}

		// The queue is swapped out before the callbacks run, so a sample requested from inside a
		// callback waits for the next physics step.
		List<KeyValuePair<Action<List<GameObject>>, int>> lSamples = mPendingSamples;
		mPendingSamples = new List<KeyValuePair<Action<List<GameObject>>, int>>();
		foreach (KeyValuePair<Action<List<GameObject>>, int> lSample in lSamples)
		{
			lSample.Key(GetCollisions(lSample.Value));
		}
	}

	/// <summary>
	/// When disabled, the sampler raises the end event for each object listed at the last step and
	/// forgets its trigger entries, so it starts empty when enabled again.
	/// </summary>
	void OnDisable()
	{
		// Handlers may touch this sampler, so the lists are emptied first.
		List<GameObject> lBefore = mColliding;
		mColliding = new List<GameObject>();
		mTriggered.Clear();
		foreach (GameObject lObject in lBefore)
		{
			if (lObject != null && OnCollisionEnd != null)
			{
				OnCollisionEnd(lObject);
			}
		}
	}
	#endregion
}

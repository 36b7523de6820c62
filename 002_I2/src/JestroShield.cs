/*
 * Breakable shield. Init makes it a trigger and samples overlapping knights and enemies, pushing
 * each one outward; sampling repeats until a pass finds nothing. Once a pass is empty, the
 * collider turns solid. Each hit lowers a counter, and OnBreak is raised on every hit once that
 * counter is at or below zero.
 */
using System;
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;

public class JestroShield : HitableObject
{
	private CollisionSampler mCollisionSampler;

	private int mHitToDestroy = 10;

	private int mHitLeftToDestroy = 10;

	public event Action OnBreak;

	public void Init()
	{
		base.GetComponent<Collider>().isTrigger = true;
		mCollisionSampler = base.GetComponent<CollisionSampler>();
		mCollisionSampler.SampleCollisions(new System.Action<List<GameObject>>(OnCollisionSampled), LayerMaskConstants.KNIGHT | LayerMaskConstants.ENEMY);
	}

	private void OnCollisionSampled(List<GameObject> aKnights)
	{
		if (aKnights.Count == 0)
		{
			// The collider turns solid only once nothing overlaps, so no body starts inside it.
			base.GetComponent<Collider>().isTrigger = false;
		}
		else
		{
			for (int i = 0; i < aKnights.Count; i++)
			{
				Vector3 vector = aKnights[i].transform.position - base.transform.position;
				// Each overlapping body gets an instant velocity change of 1.5 directed away from
				// the shield's centre, regardless of its mass.
				aKnights[i].GetComponent<Rigidbody>().AddForce(vector.normalized * 1.5f, ForceMode.VelocityChange);
			}
			mCollisionSampler.SampleCollisions(new System.Action<List<GameObject>>(OnCollisionSampled), LayerMaskConstants.KNIGHT | LayerMaskConstants.ENEMY);
		}
	}

	public override void ReceiveHit(HitData aHitData)
	{
		this.mHitLeftToDestroy--;
		if (this.mHitLeftToDestroy <= 0 && this.OnBreak != null)
		{
			this.OnBreak();
		}
	}

	public void SetHitToDestroy(int aHitCount)
	{
		// This also resets the remaining hit count, so calling it mid-fight restores the shield to
		// full.
		this.mHitToDestroy = aHitCount;
		this.mHitLeftToDestroy = this.mHitToDestroy;
		Debug.Log("Set hit to " + mHitLeftToDestroy);
	}
}

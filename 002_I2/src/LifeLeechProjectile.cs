/*
 * A bolt that moves in a straight line and checks each frame whether its sampler touches its one
 * target. On contact it damages the target's KnightController, spawns the impact effect, tells the
 * firing LavaSorcerer to heal, and destroys itself. It also destroys itself when its lifetime runs
 * out. Init must be called right after instantiation, before the first Update.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FrimaEngine;

public class LifeLeechProjectile : MonoBehaviour 
{
	[SerializeField]private CollisionSampler mProjectileCollider;
	[SerializeField]private RData mImpactEffect;
	GameObject mTarget = null;
	float mSpeed = 15;
	int mDamage = 10;
	Vector3 mDirection;
	CharacterController mHitter = null;

	float mLifeTime = 45;
	
	public void Init(GameObject aTarget, CharacterController aHitter, Vector3 aDirection, float aSpeed = 15, int aDamage = 10, float aLifeTime = 45 )
	{
		mTarget = aTarget;
		mDirection = aDirection;
		mSpeed = aSpeed;
		mDamage = aDamage;
		mHitter = aHitter;
		mLifeTime = aLifeTime;
	}

	void Start()
	{
		StartCoroutine(PrepareImpact());
	}

	private IEnumerator PrepareImpact()
	{
		yield return mImpactEffect.Load();
	}

	/// <summary>
	/// The bolt moves first, so the hit test and lifetime check use this frame's new position.
	/// </summary>
	private void Update()
	{
		MoveProjectile();
		OnHit();
		LifeTime();
	}

	private void MoveProjectile()
	{
		transform.position = transform.position + mDirection * mSpeed * Time.deltaTime;
	}

	private void OnHit()
	{
		if(mProjectileCollider.IsCollidingWith(mTarget))
		{
			mTarget.GetComponent<KnightController>().ReceiveHit(new HitData(mDamage, mHitter));
			Instantiate(mImpactEffect.target, mTarget.transform.position, Quaternion.identity);
			(mHitter as LavaSorcerer).OnProjectileLanded();
			DestroyProjectile();
		}
	}

	private void LifeTime()
	{
		// With the default of 45, the bolt lives about 45 seconds when it hits nothing.
		if(mLifeTime > 0f)
		{
			mLifeTime = mLifeTime - Time.deltaTime;
		}
		else
		{
			DestroyProjectile();
		}
	}
	public void DestroyProjectile()
	{
		Destroy(gameObject);
	}
	
	public GameObject Target
	{
		get
		{
			return mTarget;
		}
		set
		{
			mTarget = value;
		}
	}
	public Vector3 Direction
	{
		get
		{
			return mDirection;
		}
		set
		{
			mDirection = value;
		}
	}
	public int Damage
	{
		get
		{
			return mDamage;
		}
		set
		{
			mDamage = value;
		}
	}
	public float Speed
	{
		get
		{
			return mSpeed;
		}
		set
		{
			mSpeed = value;
		}
	}

}

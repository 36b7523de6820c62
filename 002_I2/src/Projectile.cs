/*
 * Base class for pooled projectiles. OnExitPool enables the collision sampler and subscribes to
 * it, and OnEnterPool does the reverse, so collisions reach OnHit only while the projectile is out
 * of the pool. OnDisabled is raised with the game object whenever the component is disabled. The
 * class also provides helpers for an impulse pushback and for a launch velocity along a ballistic
 * arc.
 */
using System;
using UnityEngine;
using FrimaEngine;

public abstract class Projectile : MonoBehaviour, IPoolableObject, ICollisionSamplable
{
	protected int mLayerMask;
	public	event Action<GameObject> OnDisabled;
	public	abstract		void	Kill();
	protected	abstract	void	OnHit(Collider aOther);
	public	abstract	void	Bounce(Vector3 aDirection);
	public CollisionSampler m_CollisionSampler;

	public virtual void OnEnterPool()
	{
		// The layer mask is cleared on pool entry; subclasses set it again when the projectile is
		// reused.
		mLayerMask  = 0;
		m_CollisionSampler.enabled = false;
		// Matches the += in OnExitPool, so each trip out of the pool leaves one handler
		// subscribed.
		m_CollisionSampler.OnCollisionStart -= OnCollisionStart;
	}

	public virtual void OnExitPool()
	{
		m_CollisionSampler.enabled = true;
		m_CollisionSampler.OnCollisionStart += OnCollisionStart;

	}

	void OnCollisionStart(GameObject aOther)
	{
		// If the other object has no Collider, Unity's GetComponent yields null and OnHit receives
		// null.
		OnHit (aOther.GetComponent<Collider>());
	}
	
	void OnDisable()
	{
		if (OnDisabled != null) OnDisabled(gameObject);
	}

	protected virtual void PushBack(
		float 	aPushbackMultiplier, 
		Rigidbody 	aTarget,
		Vector3 	aDirection, 
		bool 	aRandomDirection = false)
	{	
		if (aRandomDirection)
		{
			// Random direction on the XZ plane. Each component is an integer from -100 to 99,
			// because the integer Range excludes its maximum.
			aDirection = new Vector3(UnityEngine.Random.Range (-100, 100), 0, UnityEngine.Random.Range (-100, 100));
			aDirection.Normalize ();
		}


		aTarget.AddForce(aDirection*aPushbackMultiplier, ForceMode.Impulse);
	}

	protected Vector3 BallisticVel(Vector3 aTarget, Vector3 aFrom, float aAngle = 75.0f)
	{
		// Worked example: a target 10 units away horizontally at the same height, with angle 45.
		// dir becomes (10,10) after elevation, dist stays 10, and vel = sqrt(10 * 9.81 / sin 90) ≈
		// 9.9 along the normalized dir.
		Vector3 dir = aTarget - aFrom;  // get target direction
		float h = dir.y;  // get height difference
		dir.y = 0;  // retain only the horizontal direction
		float dist = dir.magnitude ;  // get horizontal distance
		float angle = aAngle * Mathf.Deg2Rad;  // convert angle to radians
		
		dir.y = dist * Mathf.Tan(angle);  // set dir to the elevation angle
		// With h nonzero, h / tan(angle) is added to the range, so the arc still reaches the
		// target height.
		dist += h / Mathf.Tan( angle );  // correct for small height differences

		Vector3 gravity = GetGravity();

		float vel = Mathf.Sqrt( Mathf.Abs( dist ) * gravity.magnitude / Mathf.Sin( 2 * angle ) );  // Calculate the velocity magnitude
		
		return vel * dir.normalized;
	}

	public virtual Vector3		GetGravity()
	{
		Vector3 returnvalue = Physics.gravity;
		if (GetComponent<FakeGravity>() != null)
		{
			// FakeGravity's Strength is added to the y value. For example, -9.81 with Strength 4
			// gives -5.81, which flattens the arc computed in BallisticVel.
			returnvalue.y += GetComponent<FakeGravity>().Strength;
		}
		return returnvalue;
	}
}

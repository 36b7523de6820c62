/*
 * Flies an acid ball on a fixed 75-degree arc to a target point and damages any HitableObject it
 * touches. On contact it leaves either a damaging acid puddle or a plain splash on the ground
 * below, then returns itself to the CombatSpecific FX pool. Init must run first, and Shoot then
 * sets the launch velocity.
 */
using UnityEngine;

using System.Collections;
using FrimaEngine;

public class AcidProjectile : Projectile 
{	
	private CharacterController mThrower;
	private SpiderGoblinData mData;
	private GameObject mPositionFX;

	private int mProjectileDamage;
	private int mPoolDamage;

	private bool mIsLeavingPool;
	
	public void Init(CharacterController aThrower, int aProjectileDamage, int aPoolDamage, bool aIsLeavingPool)
	{
		mThrower = aThrower;

		// The puddle data always comes from the SPIDER_GOBLIN entry, whichever enemy threw the
		// ball.
		mData = EEnemyMap.GetValue(EEnemy.SPIDER_GOBLIN).target as SpiderGoblinData;

		mProjectileDamage = aProjectileDamage;
		mPoolDamage = aPoolDamage;

		mIsLeavingPool = aIsLeavingPool;

		// Started by name so that the string form of StopCoroutine in Kill can stop it, since
		// Unity only stops string-started coroutines that way.
		StartCoroutine("FailSafeKill");
	}
	
	public void Shoot(Vector3 aTarget, Vector3 aFrom, float aLifetime) 
	{
		GetComponent<Rigidbody>().velocity = BallisticVel(aTarget, aFrom);
	}
	
	/// <summary>
	/// Solves the range equation v = sqrt(R * g / sin(2a)) for launch speed at a fixed 75-degree
	/// elevation. For a target 10 units away on level ground with gravity 9.81, sin(150°) = 0.5, so
	/// v = sqrt(196.2) ≈ 14. A target directly above or below gives zero planar distance, so dir
	/// and the result are zero.
	/// </summary>
	private Vector3 BallisticVel(Vector3 aTarget, Vector3 aFrom) 
	{
		var vTarget = aTarget;
		var vFrom = aFrom;
		var dir = vTarget - vFrom;  // get Target Direction
		float dist = dir.y;
		dir.y = 0;                  // remove the Y component of the vector
		var distance = dir.magnitude;      // get planar distance
		float a = 75f * Mathf.Deg2Rad;              // Convert angle to radians 
		dir.y = distance*Mathf.Tan(a);          // Set direction to elevation angle 
		// Corrects the range for the height difference, so a higher or lower target changes the
		// speed needed.
		distance += dist / Mathf.Tan(a);

		Vector3 gravity = Physics.gravity;

		//Aplica la fuerza de gravedad si la bala tiene un FakeGravity.
		var fakeGravity = GetComponent<FakeGravity>();
		if(fakeGravity != null)
		{
			// FakeGravity adds its Strength to the vertical gravity, so the speed is solved for
			// the gravity the ball will actually feel.
			gravity.y += fakeGravity.Strength;
		}
		
		float muzzleVelocity = Mathf.Sqrt(distance * gravity.magnitude / Mathf.Sin(2 * a));
		
		//Fire velocity along the direction 
		return muzzleVelocity * dir.normalized;      
	}

	protected override void OnHit(Collider aOther)
	{
		var otherHitable = aOther.gameObject.GetComponent<HitableObject>();

		if (otherHitable != null) 
		{
			var knightHitData = new HitData(mProjectileDamage, mThrower, EPowerColor.NONE);
			otherHitable.ReceiveHit(knightHitData);
		}

		// Only balls initialised with aIsLeavingPool true make a damaging puddle; the others just
		// show a splash effect.
		if (mIsLeavingPool)
						CreateAcidPuddle ();
				else
						CreateSplash ();

		//play hit SFX
		MonoSingleton<AudioManager>.Instance.PlaySound ("SpiderGoblin_Puddle_Damage_SFX", transform.position, null);

		Kill();
	}

	private IEnumerator FailSafeKill()
	{
		// Handles a ball that misses everything: it is pooled once it falls below y = -100.
		while(transform.position.y > -100)
		{
			yield return null;
		}
		Kill();
	}

	private void CreateAcidPuddle()
	{
		//play spit SFX
		MonoSingleton<AudioManager>.Instance.PlaySound ("Spider Goblin_SpecialAttack_SFX", transform.position, null);
		
		//Se intenta poner la mancha en el suelo
		Ray pos = new Ray(transform.position + Vector3.up, -Vector3.up);
		RaycastHit hit;
		// The cast starts one unit above the ball to find the ground under it; if it hits no
		// ground, no puddle is made.
		if(Physics.Raycast(pos, out hit, Mathf.Infinity, (int)LayerMaskConstants.GROUND))
		{
			var puddlePosition = hit.point;
			var acidPuddle = MonoSingleton<FXManager>.Instance.PlayFX(EFX.ACID_PUDDLE, puddlePosition, Vector3.forward, mData.AcidPuddleDuration, "CombatSpecific").gameObject;
			
			var puddleController = acidPuddle.GetComponent<AcidPuddle>();
			puddleController.Init(mData, mPoolDamage, "CombatSpecific");
		}
		
	}
	
	private void CreateSplash()
	{
		//play spit SFX
		MonoSingleton<AudioManager>.Instance.PlaySound ("Spider Goblin_SpecialAttack_SFX", transform.position, null);

		//Se intenta poner la mancha en el suelo
		Ray pos = new Ray(transform.position + Vector3.up, -Vector3.up);
		RaycastHit hit;
		if(Physics.Raycast(pos, out hit, Mathf.Infinity, (int)LayerMaskConstants.GROUND))
		{
			var splashPosition = hit.point;
			MonoSingleton<FXManager>.Instance.PlayFX(EFX.ACID_SPIDER_SPLASH, splashPosition, Vector3.forward, 5.0f, "CombatSpecific");		
		}
	}
	
	public override void Bounce(Vector3 aDirection)
	{
		// The speed is 20 only when aDirection is a unit vector.
		GetComponent<Rigidbody>().velocity = aDirection * 20f;
	}
	
	public override void OnExitPool()
	{
		base.OnExitPool();
	}

	public override void Kill()
	{
		MonoSingleton<FXManager>.Instance.AddToPool(gameObject, "CombatSpecific");
		StopCoroutine("FailSafeKill");
	}
}

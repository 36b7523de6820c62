/*
 * Ballistic fireball that a thrower configures with Init and then launches with Shoot, which
 * enables trajectory prediction and gives the rigidbody a computed arc velocity. A hit damages the
 * other object if it is hitable, then kills the projectile. If nothing is hit, a four-second
 * coroutine kills it instead. Kill plays the impact effect and returns the object to the FX pool.
 */
using UnityEngine;
using System.Collections;

public class FireBallProjectile : Projectile 
{
	// PRIVATE
	CharacterController m_Thrower;
	GameObject m_PositionFX;
	int m_ProjectileDamage;
	float m_BalisticHeight;
	Vector3 impactPos;

	/// <summary>
	/// Must run before Shoot, because Shoot reads the ballistic height stored here.
	/// </summary>
	public void Init( CharacterController aThrower, int aDamage, float aBalisticHeight )
	{
		m_Thrower = aThrower;
		m_ProjectileDamage = aDamage;
		m_BalisticHeight = aBalisticHeight;

		StartCoroutine("FailSafeKill");
	}

	public void Shoot( Vector3 aTarget, Vector3 aFrom, float aLifetime) 
	{
		GetComponent<TrajectoryPrediction> ().enabled = true;
		GetComponent<Rigidbody> ().velocity = GetComponent<TrajectoryPrediction> ().BallisticVel (aTarget, this.transform.position, m_BalisticHeight);
		GetComponent<Rigidbody> ().isKinematic = false;
	}

	protected override void OnHit(Collider aOther ) 
	{
		HitableObject HO = aOther.gameObject.GetComponent<HitableObject>();
		if( HO != null )
		{
			HO.ReceiveHit( new HitData( m_ProjectileDamage, m_Thrower, EPowerColor.NONE ) );
		}
		Kill();
	}

	IEnumerator FailSafeKill(  )
	{
		yield return new WaitForSeconds( 4.0f );
		Kill();
	}

	public override void Bounce( Vector3 aDirection )
	{
		GetComponent<Rigidbody> ().velocity = aDirection * 20;
	}

	public override void OnExitPool()
	{
		base.OnExitPool();
	}

	public override void Kill()
	{
		FXManager.Instance.PlayFX(EFX.FIREBALL_IMPACT, transform.position, this.transform.forward, 1.5f);
		FXManager.Instance.AddToPool( gameObject );
		StopCoroutine("FailSafeKill");
	}
}

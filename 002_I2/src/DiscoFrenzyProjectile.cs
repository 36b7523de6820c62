/*
 * Falling projectile for the disco power. Init sets the fall time, and Drop moves the object
 * straight down to y = 0 along m_DroppingCurve, then raises OnGrounded once. Entering or leaving
 * the pool stops any fall in progress, so an interrupted fall raises no event.
 */
using System;
using System.Collections;
using UnityEngine;
using FrimaEngine;

public class DiscoFrenzyProjectile : UnityBehaviour, IPoolableObject
{
	private const string DO_DROP = "DoDrop";

	public AnimationCurve m_DroppingCurve;
	private float m_DroppingTime;

	public event Action< DiscoFrenzyProjectile > OnGrounded;


	public void Init( float a_DroppingTime )
	{
		m_DroppingTime = a_DroppingTime;
	}
	
	public void Drop()
	{
		StopCoroutine( DO_DROP );

		StartCoroutine( DO_DROP );
	}

	private IEnumerator DoDrop()
	{
		float l_ElapsedRatio = 0f;
		float l_StartingTime = Time.time;
		Vector3 l_StartingPosition = transform.position;
		Vector3 l_EndingPosition = transform.position;
		l_EndingPosition.y = 0f;

		while ( true )
		{
			// The ratio is elapsed time divided by fall time; with a 0.5 s fall, the curve is
			// sampled at 0.5 after 0.25 s. On the last frame the ratio can exceed 1, which is why
			// the position is then set exactly to the end point.
			l_ElapsedRatio = ( Time.time - l_StartingTime ) / m_DroppingTime;
			transform.position = Vector3.Lerp( l_StartingPosition, l_EndingPosition, m_DroppingCurve.Evaluate( l_ElapsedRatio ) );
			
			if ( l_ElapsedRatio >= 1f ) 
				break;

			yield return 0;
		}

		transform.position = l_EndingPosition;

		if ( OnGrounded != null )
		{
			OnGrounded( this );
		}
	}


	public void OnExitPool()
	{
		StopCoroutine( DO_DROP );
	}

	public void OnEnterPool()
	{
		StopCoroutine( DO_DROP );
	}
}

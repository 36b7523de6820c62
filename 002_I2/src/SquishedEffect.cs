/*
 * Flattens a character to a fifth of its height and stuns it while the effect lasts. A second
 * squish on the same object does not stack: it extends the running one and then ends itself.
 * StaySquished waits until half a second remains. Unsquish then restores the scale with a short
 * bounce.
 */
using UnityEngine;
using System.Collections;

public class SquishedEffect : StatusEffect
{
	// Const
	private const float UNSQUISH_DURATION = 0.5f;

	// Class Variables
	bool mIsRunning = false;

	public override void Init( StatusEffectData aData )
	{
		base.Init(aData);

		SquishedEffect[] components = GetComponents<SquishedEffect>();
		// Only a running instance is matched; this one has not set its flag yet, so it is skipped.
		// If the old one has 1 s left and the new duration is 3 s, the old one resumes with 3 s.
		if ( components.Length >= 2 )
		{
			for ( int count = components.Length - 1; count >= 0; --count )
			{
				if ( components[count].IsRunning() )
				{
					components[count].ResetDuration(aData.m_Duration);
					this.EndEffect();
					return;
				}
			}
		}

		mIsRunning = true;

		m_Controller.SetLocalScale(new Vector3(1,0.2f,1));
		m_Controller.GetCrowdControlled( new CrowdControlledInfo("Squished", typeof(StunBehavior), ECrowdControlPriority.STUNNED, new object[]{aData.m_Duration}) );

        StartCoroutine("StaySquished");
	}

	public bool IsRunning()
	{
		return mIsRunning;
	}
	
	private IEnumerator StaySquished()
	{
		while( mTimeLeft > UNSQUISH_DURATION )
		{
			yield return null;
		}
		StartCoroutine("Unsquish");
	}

	private IEnumerator Unsquish()
	{
		Vector3 squishedScale = this.transform.localScale;
		float totalTime = 0.1f;
		float timeDone = 0;

		// Unsquish to initial Scale
		while ( timeDone <= totalTime )
		{
			m_Controller.SetLocalScale(Vector3.Lerp(squishedScale, Vector3.one, timeDone / totalTime));
			timeDone += Time.deltaTime;
			yield return null;
		}

		timeDone = 0;
		totalTime = 0.3f;
		Vector3 scale = Vector3.one;
		float mSinIncrement = 0;
		while ( timeDone <= totalTime )
		{
			
			// The phase advances 50 radians per second, so over 0.3 s y swings around 1 by up to
			// 0.4, about two and a half times.
			scale.y = Vector3.one.y + Mathf.Sin(mSinIncrement)*0.4f;
			mSinIncrement += 50f*Time.deltaTime;
			transform.localScale = scale;
			timeDone += Time.deltaTime;
			yield return null;
		}
		transform.localScale = Vector3.one;
	}

	public void ResetDuration( float aNewDuration )
	{
		// A new duration shorter than the time left keeps the current time left.
		if ( aNewDuration > mTimeLeft )
		{
			mDuration = aNewDuration;
			mTimeLeft = aNewDuration;
		}

		StopCoroutine("Unsquish");
		StopCoroutine("StaySquished");
		this.transform.localScale = new Vector3(1,0.2f,1);
		
		// With half a second or less remaining, the timer is held at 0.5 s and the unsquish starts
		// right away instead of waiting.
		if( mTimeLeft <= UNSQUISH_DURATION )
		{
			mTimeLeft = UNSQUISH_DURATION;
			StartCoroutine("Unsquish");
		}
		else
		{
			StartCoroutine("StaySquished");
		}
	}

	protected override void EffectDone()
	{
		// Only the running instance changed scale and took crowd control, so a duplicate ended
		// from Init skips this.
		if( IsRunning() )
		{
			StopCoroutine("Unsquish");
			StopCoroutine("StaySquished");
			
			m_Controller.SetLocalScale(new Vector3(1,1,1));
			m_Controller.ReleaseCrowdControl("Squished");
		}
		base.EffectDone();
	}
}

/*
 * Tuning for the lava bloblin: fire trail FX and timings in seconds, the random pound cooldown
 * range, the pound duration and the stop range.
 */
using UnityEngine;
using FrimaEngine;

public class LavaBloblinData : EnemyData 
{
	public RData 				FireTrail;
	public float 				FireTrailHitFrequency = 0.5f;
	public float 				FireTrailDuration = 5.0f;
	public float 				FireTrailStartDelay = 1.0f;
	public float				mMinAttackCooldown = 0.5f;
	public float				mMaxAttackCooldown = 1.0f;
	public float                PoundDuration = 1.0f;
	public float				m_PoundAttackRange = 5.0f;
}

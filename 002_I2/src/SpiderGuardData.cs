/*
 * Holds the guard spider's tuning: attack cooldown, acid splash and impact effects, and puddle
 * timing.
 */
using UnityEngine;
using FrimaEngine;

public class SpiderGuardData : EnemyData
{
	public float mAttackCooldown;	
	public RData mAcidSplash;
	public RData mMeleeAttackImpact;
	public float AcidPuddleHitFrequency;
	public float AcidPuddleDuration;
}

/*
 * Tunable effect resources and timings for the warrior in seconds: hit interval, swing cooldown
 * bounds, spin length, spin cooldown, stun.
 */
using UnityEngine;
using FrimaEngine;

public class ScurrierWarriorData : EnemyData
{
	public RData mWhirlwindTrail;
	public RData mWhirlwindSpin;
	public RData mMeleeAttackImpact;
	public float WhirlwindHitFrequency = 1f;
	public float mMinAttackCooldown = 1f;
	public float mMaxAttackCooldown = 3f;
	public float mWhirlwindDuration = 7f;
	public float mWhirlwindCoolDown = 15f;
	public float mPostWhirlwindStunTime = 3f;
}

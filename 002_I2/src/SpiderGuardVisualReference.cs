/*
 * Exposes the guard's damage and distance samplers; the rush ends only when both touch the target.
 */
using UnityEngine;

public class SpiderGuardVisualReference : EnemyVisualReference 
{
	public CollisionSampler mDamageCollisionSampler;
	public CollisionSampler mDistanceCollisionSampler;
}
